/*
 * Runs its runner contexts one after another in a fixed order and hands the outcome to a summary
 * builder. Around each Run call, both the status shown to callers and the persistent state move to
 * InProgress, then to Finished or Failed. Once a failure is known, whether recorded before the run
 * or raised during it, Queued contexts reached after that point are marked skipped instead of run.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Diagnostics;
  using Globalization;
  using Runners;

  public class MigrationManager : IMigrationManager
  {
    public MigrationManager(IEnumerable<IMigrationRunnerContext> runnerContexts, IMigrationSummaryBuilder summaryBuilder, ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(runnerContexts, nameof(runnerContexts));
      Assert.ArgumentNotNull(summaryBuilder, nameof(summaryBuilder));

      // Materialized once so the info query and the run see the same contexts in the same order.
      this.RunnerContexts = runnerContexts.ToArray();
      this.SummaryBuilder = summaryBuilder;
      this.LocalizationService = localizationService;
    }

    private ILocalizationService LocalizationService { get; }

    private IMigrationRunnerContext[] RunnerContexts { get; }

    private IMigrationSummaryBuilder SummaryBuilder { get; }

    public IEnumerable<IMigrationRunnerInfo> GetMigrationRunnerInfo()
    {
      // The projection is lazy over the array, so it reflects each status at the time the result
      // is enumerated.
      return this.RunnerContexts.Select(x => new MigrationRunnerInfo(x.MigrationStatus, x.Runner.Title));
    }

    public IMigrationSummary RunMigration()
    {
      // A context already Failed, such as one whose initialization threw in the factory, makes
      // every Queued context skipped from the start.
      var isFailed = this.RunnerContexts.Any(x => x.MigrationStatus.Status == MigrationRunnerStatus.Failed);

      foreach (var context in this.RunnerContexts)
      {
        if (isFailed)
        {
          // After a failure, contexts in any other state are left untouched.
          if (context.MigrationStatus.Status == MigrationRunnerStatus.Queued)
          {
            context.MigrationStatus.SetSkipped(LocalizationService.TranslateByKey("MigrationManager_SkipAfterFailedExplanation"));
          }
        }
        else if (this.ShouldBeProcessed(context))
        {
          // Only Queued contexts reach this point; any other status is passed over without
          // running.
          try
          {
            this.OnStarted(context);
            context.Runner.Run();
            // OnFinished can throw when the counts disagree, which lands in the catch below and
            // records the runner as Failed.
            this.OnFinished(context);
          }
          catch (Exception exception)
          {
            this.OnFailed(context, exception);
            // Makes the remaining Queued contexts in this loop be skipped and tells the summary
            // builder the run failed.
            isFailed = true;
          }
        }
      }

      var summary = this.SummaryBuilder.BuildSummary(this.RunnerContexts, isFailed);
      return summary;
    }

    private void OnFailed(IMigrationRunnerContext context, Exception exception)
    {
      context.MigrationStatus.SetStatus(MigrationRunnerStatus.Failed);
      // The full exception text, including the stack trace, becomes a status message.
      context.MigrationStatus.AddMessage(exception.ToString());
      context.PersistentState.Status = MigrationRunnerStatus.Failed;
    }

    private void OnFinished(IMigrationRunnerContext context)
    {
      // Example: a runner that returns after processing 98 of 100 units throws here, so it ends up
      // Failed rather than Finished.
      if (context.MigrationStatus.ProcessedUnitCount != context.MigrationStatus.TotalToProcessUnitCount)
      {
        var message = $"Final processed count should equal to total count. ProcessedUnitCount:{context.MigrationStatus.ProcessedUnitCount}; TotalToProcessUnitCount:{context.MigrationStatus.TotalToProcessUnitCount}.";
        throw new InvalidOperationException(message);
      }

      // Status moves to Finished only if still InProgress, keeping any status the runner set
      // itself, while the persistent state becomes Finished regardless.
      if (context.MigrationStatus.Status == MigrationRunnerStatus.InProgress)
      {
        context.MigrationStatus.SetStatus(MigrationRunnerStatus.Finished);
      }

      context.PersistentState.Status = MigrationRunnerStatus.Finished;
    }

    private void OnStarted(IMigrationRunnerContext context)
    {
      context.MigrationStatus.SetStatus(MigrationRunnerStatus.InProgress);
      context.PersistentState.Status = MigrationRunnerStatus.InProgress;
    }

    private bool ShouldBeProcessed(IMigrationRunnerContext context)
    {
      return context.MigrationStatus.Status == MigrationRunnerStatus.Queued;
    }
  }
}
