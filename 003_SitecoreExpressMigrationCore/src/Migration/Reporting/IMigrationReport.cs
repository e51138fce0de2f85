/*
 * A produced migration report, identified by the path of its file.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IMigrationReport
    {
        string ReportFilePath { get; }
    }
}
