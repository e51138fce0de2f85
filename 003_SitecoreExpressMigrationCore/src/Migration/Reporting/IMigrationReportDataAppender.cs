/*
 * Appends name-value entries to a report's results or selection data, or opens a named settings
 * section. Entries are of Regular kind unless another kind is given.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IMigrationReportDataAppender
    {
        void AddResultsData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular);

        void AddSelectionData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular);

        IReportSectionDataAppender AddSettingsSection(string name);
    }
}
