/*
 * Result of a migration run, together with the path of its report file.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
    public interface IMigrationSummary
    {
        string ReportFilePath { get; }

        MigrationResult Result { get; }
    }
}
