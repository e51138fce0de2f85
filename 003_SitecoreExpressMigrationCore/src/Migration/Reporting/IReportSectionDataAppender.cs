/*
 * Adds a name-value entry to one report section, of Regular kind unless another kind is given.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IReportSectionDataAppender
    {
        void AddData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular);
    }
}
