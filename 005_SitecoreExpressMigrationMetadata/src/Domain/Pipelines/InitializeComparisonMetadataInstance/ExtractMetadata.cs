/*
 * Prepares the version-specific metadata folder for a comparison instance and records its path on
 * the pipeline args so later processors can read from it. The version is normalized through
 * SitecoreVersion, a path is built under the application folder, that folder is set up empty, the
 * archive is extracted, and only then is the path stored.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using System;
    using System.IO;

    using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Extensions;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;

    public class ExtractMetadata : IPipelineProcessor<InitializeComparisonInstanceArgs>
    {
        private readonly IArchiver archiver;

        private readonly IFileUtil fileUtil;

        public ExtractMetadata(IArchiver archiver, IFileUtil fileUtil)
        {
            Assert.ArgumentNotNull(archiver, "archiver");
            Assert.ArgumentNotNull(fileUtil, "fileUtil");

            this.archiver = archiver;
            this.fileUtil = fileUtil;
        }

        public void Process(InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");
            Assert.PipelineArgsMemberIsNotNull(args.InstanceInfo, nameof(args.InstanceInfo));
            Assert.IsNotNull(args.InstanceInfo.Version, nameof(args.InstanceInfo.Version));

            // Parsing and then formatting through SitecoreVersion gives one version text, which is
            // used both in the archive name and in the error message.
            string version = SitecoreVersion.Parse(args.InstanceInfo.Version).ToString();
            string archivePath = Path.Combine(fileUtil.AppFolder, FileNames.Metadata, FileNames.ArchiveTemplate.FormatWith(version));
            fileUtil.SetupEmptyFolder(archivePath);
            ExtractArchive(archivePath, version);

            // The path is stored last, so it is recorded only after extraction succeeded; a
            // missing archive throws before this line.
            args.SetMetadataPath(archivePath);
        }

        private void ExtractArchive(string archiveFileName, string version)
        {
            try
            {
                this.archiver.Extract(archiveFileName, archiveFileName);
            }
            catch (FileNotFoundException e)
            {
                // Only a missing archive becomes an error that names the version; any other
                // failure from the archiver propagates unchanged.
                throw new InvalidOperationException($"Metadata archive is not found for Sitecore {version}.", e);
            }
        }
    }
}
