/*
 * Adds setting the log directory and the total warnings to data appending, and Build produces the
 * IMigrationReport.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IMigrationReportBuilder : IMigrationReportDataAppender
    {
        IMigrationReport Build();

        void SetLogFilesDirPath(string path);

        void SetResultTotalWarnings(ulong value);
    }
}
