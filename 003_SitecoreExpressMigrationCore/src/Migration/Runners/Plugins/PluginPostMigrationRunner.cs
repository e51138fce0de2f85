/*
 * Runs the plugin step after migration: Run passes the base class's StatusWriter to the plugin
 * manager's OnAfterMigration, with no migration context involved.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Plugins
{
  public class PluginPostMigrationRunner : PluginMigrationRunnerBase
  {
    public PluginPostMigrationRunner(string key, string titleLocalizationKey, IPluginManager pluginManager,
      ILocalizationService localizationService,
      ILogger logger) : base(key, titleLocalizationKey, pluginManager, localizationService, logger)
    {
    }

    public override void Run()
    {
      PluginManager.OnAfterMigration(StatusWriter);
    }
  }
}
