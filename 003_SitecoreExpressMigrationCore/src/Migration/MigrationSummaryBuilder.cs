/*
 * Turns runner contexts into a summary. It picks an overall result, has the general dumper write
 * every runner's status into a fresh report builder, lets plugins append to the same report, then
 * builds the report and pairs its file path with the result.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
  using System.Collections.Generic;
  using System.Linq;
  using Diagnostics;
  using Migration.Reporting;
  using Plugin;
  using Runners;

  public class MigrationSummaryBuilder : IMigrationSummaryBuilder
  {
    public MigrationSummaryBuilder(IMigrationReportBuilderFactory reportBuilderFactory, IGeneralMigrationReportDumper generalReportDumper, IPluginManager pluginManager)
    {
      Assert.ArgumentNotNull(reportBuilderFactory, nameof(reportBuilderFactory));
      Assert.ArgumentNotNull(generalReportDumper, nameof(generalReportDumper));
      Assert.ArgumentNotNull(pluginManager, nameof(pluginManager));

      this.ReportBuilderFactory = reportBuilderFactory;
      this.GeneralReportDumper = generalReportDumper;
      this.PluginManager = pluginManager;
    }

    private IGeneralMigrationReportDumper GeneralReportDumper { get; }

    private IPluginManager PluginManager { get; }

    private IMigrationReportBuilderFactory ReportBuilderFactory { get; }

    /// <summary>
    /// Failed wins over everything; otherwise any runner with a non-zero failed-unit count gives
    /// DoneWithWarnings. Example: counts 0, 3, 0 with isFailed false give DoneWithWarnings, and an
    /// empty sequence gives Done.
    /// </summary>
    private static MigrationResult GetMigrationSummaryResult(IEnumerable<IMigrationRunnerContext> runnerContexts, bool isFailed)
    {
      if (isFailed)
      {
        return MigrationResult.Failed;
      }

      var hasWarningInMessages = runnerContexts.Any(c => c.MigrationStatus.FailedUnitCount != 0);
      if (hasWarningInMessages)
      {
        return MigrationResult.DoneWithWarnings;
      }

      return MigrationResult.Done;
    }

    public IMigrationSummary BuildSummary(IEnumerable<IMigrationRunnerContext> runnerContexts, bool isFailed)
    {
      Assert.ArgumentNotNull(runnerContexts, nameof(runnerContexts));

      // Materialized once because the contexts are read both for the result and by the dumper.
      var contextArr = runnerContexts.ToArray();
      var result = GetMigrationSummaryResult(contextArr, isFailed);

      var reportBuilder = this.ReportBuilderFactory.Create();

      this.GeneralReportDumper.DumpMigrationStatusToReport(reportBuilder, contextArr, result);

      // Plugins append after the general dump, so their sections follow the runner statuses in the
      // same builder.
      this.PluginManager.OnAppendMigrationReport(reportBuilder);

      var report = reportBuilder.Build();
      var summary = new MigrationSummary(result, report.ReportFilePath);
      return summary;
    }
  }
}
