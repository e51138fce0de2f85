/*
 * Runs the plugin step before migration: Run passes the migration context, asserted non-null at
 * construction, together with the base class's StatusWriter to the plugin manager's
 * OnBeforeMigration.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Plugins
{
  public class PluginPreMigrationRunner : PluginMigrationRunnerBase
  {
    private MigrationContext MigrationContext { get; }

    public PluginPreMigrationRunner(string key, string titleLocalizationKey,
      IPluginManager pluginManager, MigrationContext migrationContext
      , ILocalizationService localizationService, ILogger logger)
      : base(key, titleLocalizationKey, pluginManager, localizationService, logger)
    {
      Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));

      MigrationContext = migrationContext;
    }

    public override void Run()
    {
      PluginManager.OnBeforeMigration(MigrationContext, StatusWriter);
    }
  }
}
