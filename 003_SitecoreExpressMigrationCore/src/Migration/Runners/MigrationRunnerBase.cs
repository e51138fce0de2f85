/*
 * Base class for migration runners, holding the key, the localized title and the status writer.
 * Initialize fixes the order of the setup steps. It first stores the status writer, then checks
 * whether the runner is disabled. If it is not, it runs PreInitialize, then InitializeStatus, then
 * IsMigrationFinished. A disabled runner returns before any counting, and a runner found finished
 * is marked skipped. Subclasses supply Run and the two counts, and may override the hooks.
 * SetAlreadyFinishedSkippedStatus is shared, so a subclass can also skip from inside Run.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  public abstract class MigrationRunnerBase : IMigrationRunner
  {
    private const string LogTag = "MigrationRunner";
    protected abstract string TitleKey { get; }
    public abstract void Run();
    protected abstract ulong GetTotalToProcessCount();
    protected abstract ulong GetTotalUnitCount();
    public string Key { get; }
    /// <summary>
    /// Translated on each read, using the key the subclass supplies.
    /// </summary>
    public string Title => LocalizationService.TranslateByKey(TitleKey);
    protected virtual string AlreadyFinishedMessageKey => "MigrationRunner_Base_AlreadyFinishedMessage";
    /// <summary>
    /// Null until Initialize assigns it; subclass hooks and Run rely on it being set.
    /// </summary>
    protected IMigrationStatusWriter StatusWriter { get; private set; }
    private ILocalizationService LocalizationService { get; }
    private ILogger Logger { get; }

    protected MigrationRunnerBase(string key, ILocalizationService localizationService, ILogger logger)
    {
      Assert.ArgumentNotNullOrEmpty(key, nameof(key));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      Key = key;
      LocalizationService = localizationService;
      Logger = logger;
    }

    public void Initialize(IMigrationStatusWriter statusWriter, IMigrationRunnerPersistentState persistentState, IMigrationDisabler migrationDisabler)
    {
      Assert.ArgumentNotNull(statusWriter, nameof(statusWriter));
      Assert.ArgumentNotNull(persistentState, nameof(persistentState));
      Assert.ArgumentNotNull(migrationDisabler, nameof(migrationDisabler));

      // Assigned before any hook runs, because PreInitialize and InitializeStatus in subclasses
      // write to or hand out StatusWriter.
      StatusWriter = statusWriter;
      
      Logger.InfoTagged(LogTag, $"Initializing migration runner. RunnerKey: {Key}");

      // A disabled runner gets only the disabled status; no counts are taken and no finished check
      // is made.
      if (IsMigrationDisabled(migrationDisabler))
      {
        statusWriter.SetDisabled();
        Logger.WarnTagged(LogTag, $"Migration is disabled. RunnerKey: {Key}");
        return;
      }
      
      Logger.InfoTagged(LogTag, $"Run pre initialization. RunnerKey: {Key}");
      PreInitialize();
      Logger.InfoTagged(LogTag, $"Pre initialization has been finished. RunnerKey: {Key}");
      
      Logger.InfoTagged(LogTag, $"Initializing status. RunnerKey: {Key}");
      InitializeStatus();
      Logger.InfoTagged(LogTag, $"Status has been initialized. RunnerKey: {Key}");
      
      // Checked after InitializeStatus, so overrides that decide from counts cached there see them
      // set.
      if (IsMigrationFinished(persistentState))
      {
        SetAlreadyFinishedSkippedStatus();
        return;
      }
      
      Logger.InfoTagged(LogTag, $"Migration runner has been initialized. RunnerKey: {Key}");
    }

    protected virtual void InitializeStatus()
    {
      // Both counts are read before either is written; the base writes them in this order,
      // to-process then total units.
      var total = GetTotalToProcessCount();
      var totalUnits = GetTotalUnitCount();
    
      StatusWriter.SetTotalToProcessUnitCount(total);
      StatusWriter.SetTotalUnitCount(totalUnits);
    }

    protected virtual bool IsMigrationDisabled(IMigrationDisabler migrationDisabler)
    {
      // Disabling is looked up by the runner's key, such as "security" or "database_master".
      return migrationDisabler.IsDisabled(Key);
    }

    protected virtual bool IsMigrationFinished(IMigrationRunnerPersistentState runnerState)
    {
      // Default rule: finished only when the persisted status is Finished; subclasses can replace
      // it with a count-based rule.
      return runnerState.Status == MigrationRunnerStatus.Finished;
    }
    
    /// <summary>
    /// Hook for building what the counts depend on; it runs after the disabled check and before
    /// InitializeStatus.
    /// </summary>
    protected virtual void PreInitialize()
    {
    }

    protected void SetAlreadyFinishedSkippedStatus()
    {
      // Uses the subclass's message key when it overrides AlreadyFinishedMessageKey, and the base
      // key otherwise.
      var message = LocalizationService.TranslateByKey(AlreadyFinishedMessageKey);
      
      StatusWriter.SetSkipped(message);
      Logger.InfoTagged(LogTag, $"Migration has already finished, runner skipped. RunnerKey: {Key}");
    }
  }
}
