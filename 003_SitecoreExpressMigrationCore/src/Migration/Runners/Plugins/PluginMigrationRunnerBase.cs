/*
 * Shared base for runners that drive plugins instead of built-in migration work. Counts come from
 * the plugin manager: enabled plugins are the units to process and all plugins are the total, so 2
 * enabled out of 5 gives 2 of 5. The step is treated as disabled when no plugin is enabled,
 * ignoring the disabler passed in. IsMigrationFinished returns false whatever the persisted runner
 * state holds.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Plugins
{
  public abstract class PluginMigrationRunnerBase : MigrationRunnerBase
  {
    protected readonly IPluginManager PluginManager;
    protected override string TitleKey { get; }

    protected PluginMigrationRunnerBase(string key, string titleLocalizationKey
      , IPluginManager pluginManager
      , ILocalizationService localizationService
      , ILogger logger) : base(key, localizationService, logger)
    {
      Assert.ArgumentNotNull(titleLocalizationKey, nameof(titleLocalizationKey));
      Assert.ArgumentNotNull(pluginManager, nameof(pluginManager));

      TitleKey = titleLocalizationKey;
      PluginManager = pluginManager;
    }

    protected override ulong GetTotalToProcessCount()
    {
      return (ulong)PluginManager.GetEnabledPlugins().Count;
    }

    protected override ulong GetTotalUnitCount()
    {
      return (ulong)PluginManager.AllPlugins.Count;
    }

    protected override bool IsMigrationDisabled(IMigrationDisabler migrationDisabler)
    {
      return PluginManager.GetEnabledPlugins().Count == 0;
    }

    protected override bool IsMigrationFinished(IMigrationRunnerPersistentState runnerState)
    {
      return false;
    }
  }
}
