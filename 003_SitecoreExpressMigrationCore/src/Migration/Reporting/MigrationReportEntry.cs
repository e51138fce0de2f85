/*
 * One name, value and kind in a report. The name must not be null, though it may be empty here;
 * the value is not checked and may be null.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    /// <summary>
    /// Single named value of a migration report
    /// </summary>
    public class MigrationReportEntry
    {
        public MigrationReportEntry(string name, string value, ReportEntryKind kind)
        {
            Assert.ArgumentNotNull(name, nameof(name));
            Name = name;
            Value = value;
            Kind = kind;
        }

        public ReportEntryKind Kind { get; }
        public string Name { get; }
        public string Value { get; }
    }
}
