/*
 * Builds pre-migration plugin runners under the fixed key "plugin_prestep" and title key
 * "MigrationRunner_PluginPrestep_Title", giving each the stored plugin manager, localization
 * service and logger. Unlike the post-step factory, it asserts the context non-null, because the
 * pre-step runner passes that context on to the plugins.
 */
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Plugins
{
  public class PluginPreMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public string MigrationKey => "plugin_prestep";

    private ILocalizationService LocalizationService { get; }
    private ILogger Logger { get; }
    private IPluginManager PluginManager { get; }

    public PluginPreMigrationRunnerFactory(IPluginManager pluginManager, ILogger logger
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
    /// Resolves the logger and localization service from ServiceLocator, so only the plugin manager
    /// has to be given.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public PluginPreMigrationRunnerFactory(IPluginManager pluginManager) : this(pluginManager, ServiceLocator.Logger
      , ServiceLocator.LocalizationService)
    {
    }

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new PluginPreMigrationRunner(MigrationKey, "MigrationRunner_PluginPrestep_Title", PluginManager, context
        , LocalizationService, Logger);
    }
  }
}
