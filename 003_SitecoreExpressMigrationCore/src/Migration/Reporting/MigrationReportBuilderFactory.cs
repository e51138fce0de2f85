/*
 * Creates report builders that share one renderer, one relative output directory and one file
 * system, each builder with its own empty report data. The two-argument constructor supplies the
 * real file system from System.IO.Abstractions, and the three-argument one accepts any
 * IFileSystem. Both reject a null renderer, a null file system and an empty directory path.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Reporting.Rendering;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
	/// <summary>
	/// Default <see cref="IMigrationReportBuilderFactory"/> implementation
	/// </summary>
	public class MigrationReportBuilderFactory : IMigrationReportBuilderFactory
	{
		[ExcludeFromCodeCoverage]
        public MigrationReportBuilderFactory(IMigrationReportRenderer reportRenderer, string outDirRelativePath)
            : this(reportRenderer, outDirRelativePath, new FileSystem())
		{ 
		}

        public MigrationReportBuilderFactory(IMigrationReportRenderer reportRenderer, string outDirRelativePath, IFileSystem fileSystem)
		{
            Assert.ArgumentNotNull(reportRenderer, nameof(reportRenderer));
            Assert.ArgumentNotNullOrEmpty(outDirRelativePath, nameof(outDirRelativePath));
            Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));

            ReportRenderer = reportRenderer;
            OutDirRelativePath = outDirRelativePath;
            FileSystem = fileSystem;
        }

        /// <summary>
        /// Returns a new builder on every call, so entries from one report never carry over into
        /// another.
        /// </summary>
        public IMigrationReportBuilder Create()
        {
            return new MigrationReportBuilder(ReportRenderer, OutDirRelativePath, FileSystem);
        }

        private IFileSystem FileSystem { get; }
        private string OutDirRelativePath { get; }
        private IMigrationReportRenderer ReportRenderer { get; }
    }
}
