/*
 * Display kind of a report entry. Regular is the zero value and the default used by the appenders.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public enum ReportEntryKind
    {
        Regular,
        Error,
        Success,
        Warning,
        Skipped
    }
}
