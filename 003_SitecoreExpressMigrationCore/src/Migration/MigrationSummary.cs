/*
 * Immutable outcome of a migration run: the overall result and the path of the written report,
 * which must be non-empty.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class MigrationSummary : IMigrationSummary
  {
    public MigrationSummary(MigrationResult result, string reportFilePath)
    {
      Assert.ArgumentNotNullOrEmpty(reportFilePath, nameof(reportFilePath));

      this.Result = result;
      this.ReportFilePath = reportFilePath;
    }

    public string ReportFilePath { get; }

    public MigrationResult Result { get; }
  }
}
