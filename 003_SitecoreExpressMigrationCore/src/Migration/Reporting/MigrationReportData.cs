/*
 * Plain container for everything a report shows: log path, warning total, selection and result
 * entries, and named settings sections that each hold their own entries. The collections are
 * created with the object and exposed get-only, so callers can add to them but cannot replace
 * them.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    /// <summary>
    /// Data collected for a migration report
    /// </summary>
    public class MigrationReportData
    {
        public string LogFilesPath { get; set; }
        public ulong TotalWarnings { get; set; }

        public ICollection<MigrationReportEntry> ResultsData { get; } = new List<MigrationReportEntry>();
        public ICollection<MigrationReportEntry> SelectionData { get; } = new List<MigrationReportEntry>();
        public ICollection<SectionData> SettingSections { get; } = new List<SectionData>();

        public class SectionData
        {
            public SectionData(string name)
            {
                Assert.ArgumentNotNullOrEmpty(name, nameof(name));
                Name = name;
            }

            public string Name { get; }
            public ICollection<MigrationReportEntry> Data { get; } = new List<MigrationReportEntry>();
        }
    }
}
