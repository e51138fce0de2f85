/*
 * Builds post-migration plugin runners under the fixed key "plugin_poststep" and title key
 * "MigrationRunner_PluginPoststep_Title", giving each the stored plugin manager, localization
 * service and logger. The context argument is neither checked nor used, since the post-step runner
 * takes no context.
 */
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Plugins
{
  public class PluginPostMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public string MigrationKey => "plugin_poststep";

    private ILocalizationService LocalizationService { get; }
    private ILogger Logger { get; }
    private IPluginManager PluginManager { get; }

    /// <summary>
    /// Takes the logger before the localization service, while the runner constructor takes them in
    /// the reverse order.
    /// </summary>
    public PluginPostMigrationRunnerFactory(IPluginManager pluginManager, ILogger logger
      , ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(pluginManager, nameof(pluginManager));
      Assert.ArgumentNotNull(logger, nameof(logger));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      PluginManager = pluginManager;
      Logger = logger;
      LocalizationService = localizationService;
    }

    /// <summary>
    /// Convenience constructor that fills in the logger and localization service from
    /// ServiceLocator, so only the plugin manager has to be supplied.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public PluginPostMigrationRunnerFactory(IPluginManager pluginManager)
      : this(pluginManager, ServiceLocator.Logger, ServiceLocator.LocalizationService)
    {
    }

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      return new PluginPostMigrationRunner(MigrationKey, "MigrationRunner_PluginPoststep_Title", PluginManager,
        LocalizationService,
        Logger);
    }
  }
}
