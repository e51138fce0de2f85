/*
 * Gathers migration report data and hands it to a renderer. Callers add selection and result
 * entries, open settings sections whose appenders write into the same data, and set the log path
 * and warning total. Build then renders everything collected so far into a directory under the
 * application's base directory. The data object is created with the builder and never reset, so
 * each Build renders every entry added before it.
 */
using System;
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Reporting.Rendering;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    /// <summary>
    /// Default <see cref="IMigrationReportBuilder"/> and <see cref="IMigrationReportDataAppender"/> combined implementation
    /// </summary>
    public class MigrationReportBuilder : IMigrationReportBuilder, IMigrationReportDataAppender
    {
        public MigrationReportBuilder(IMigrationReportRenderer reportRenderer, string outDirRelativePath, IFileSystem fileSystem)
        {
            Assert.ArgumentNotNull(reportRenderer, nameof(reportRenderer));
            Assert.ArgumentNotNullOrEmpty(outDirRelativePath, nameof(outDirRelativePath));
            Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));

            ReportRenderer = reportRenderer;
            OutDirRelativePath = outDirRelativePath;
            FileSystem = fileSystem;
        }

        /// <summary>
        /// Only the name is checked; the value may be null or empty and is stored as given.
        /// </summary>
        public void AddResultsData(string name, string value, ReportEntryKind kind)
        {
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));

            Data.ResultsData.Add(new MigrationReportEntry(name, value, kind));
        }

        public void AddSelectionData(string name, string value, ReportEntryKind kind)
        {
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));

            this.Data.SelectionData.Add(new MigrationReportEntry(name, value, kind));
        }
        /// <summary>
        /// The section is added to the data before the appender is returned. It therefore appears
        /// in the report even if no entries are added, and entries added later through the appender
        /// still go into it.
        /// </summary>
        public IReportSectionDataAppender AddSettingsSection(string name)
        {
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));

            var sectionData = new MigrationReportData.SectionData(name);

            this.Data.SettingSections.Add(sectionData);

            return new SectionDataAppender(sectionData);
        }

        public IMigrationReport Build()
        {
            // The output directory is the base directory joined with the relative path given to
            // the constructor, and the report name carries the local time down to the second.
            var outDirPath = FileSystem.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OutDirRelativePath);

            return ReportRenderer.RenderReport(this.Data, outDirPath, $"MigrationReport_{DateTime.Now:yyyyMMdd_HHmmss}");
        }

        public void SetLogFilesDirPath(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));
            this.Data.LogFilesPath = path;
        }

        /// <summary>
        /// Overwrites any earlier total rather than adding to it.
        /// </summary>
        public void SetResultTotalWarnings(ulong value)
        {
            Data.TotalWarnings = value;
        }

        private IFileSystem FileSystem { get; }
        private string OutDirRelativePath { get; }
        private IMigrationReportRenderer ReportRenderer { get; }

        private MigrationReportData Data { get; } = new MigrationReportData();

        /// <summary>
        /// Writes entries into a single SectionData owned by the builder's data.
        /// </summary>
        private class SectionDataAppender : IReportSectionDataAppender
        {
            public SectionDataAppender(MigrationReportData.SectionData sectionData)
            {
                this.sectionData = sectionData;
            }

            public void AddData(string name, string value, ReportEntryKind kind)
            {
                Assert.ArgumentNotNullOrEmpty(name, nameof(name));

                this.sectionData.Data.Add(new MigrationReportEntry(name, value, kind));
            }

            private readonly MigrationReportData.SectionData sectionData;
        }
    }
}
