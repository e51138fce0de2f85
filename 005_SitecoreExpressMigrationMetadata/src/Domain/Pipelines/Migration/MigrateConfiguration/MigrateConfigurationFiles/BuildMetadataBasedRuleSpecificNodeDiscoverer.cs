/*
 * Supplies a rule-specific node discoverer for configuration migration when none was set earlier
 * in the pipeline. It looks for a per-version XPath list under the application's metadata folder.
 * If the file exists, it builds a RuleSpecificNodeDiscoverer from the file's lines and the comment
 * injector; otherwise the args are left without one.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
    using System;
    using System.IO.Abstractions;

    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Extensions;
    using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
    using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles;

    public class BuildMetadataBasedRuleSpecificNodeDiscoverer : IPipelineProcessor<MigrateConfigurationFilesArgs>
    {
        private readonly IFileSystem fileSystem;

        private readonly IXmlCommentInjector xmlCommentInjector;

        /// <summary>
        /// Uses the real file system; the other constructor accepts an IFileSystem so that file
        /// access can be substituted.
        /// </summary>
        public BuildMetadataBasedRuleSpecificNodeDiscoverer(IXmlCommentInjector xmlCommentInjector)
            : this(xmlCommentInjector, new FileSystem())
        {
        }

        public BuildMetadataBasedRuleSpecificNodeDiscoverer(IXmlCommentInjector xmlCommentInjector, IFileSystem fileSystem)
        {
            Assert.ArgumentNotNull(xmlCommentInjector, "xmlCommentInjector");
            Assert.ArgumentNotNull(fileSystem, "fileSystem");

            this.xmlCommentInjector = xmlCommentInjector;
            this.fileSystem = fileSystem;
        }

        public void Process(MigrateConfigurationFilesArgs args)
        {
            // An existing discoverer wins, so an earlier processor can take the place of the
            // metadata-based one.
            if (args.RuleSpecificNodeDiscoverer == null)
            {
                args.RuleSpecificNodeDiscoverer = TryCreateMetadataBasedDiscoverer(args.TargetVersion);
            }
        }

        private IRuleSpecificNodeDiscoverer TryCreateMetadataBasedDiscoverer(Core.Data.Instance.Versioning.SitecoreVersion targetVersion)
        {
            // The target version fills the file name template, so each version has its own list
            // file.
            string fileName = FileNames.RuleSpecificXpathsTemplate.FormatWith(targetVersion);
            string xpathFileName = fileSystem.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileNames.Metadata, FileNames.ConfigAnalyzingFolder, fileName);
            // A missing file is not an error: null is returned, and the args keep a null
            // discoverer.
            if (fileSystem.File.Exists(xpathFileName))
            {
                // Each line, including any blank one, becomes one entry passed to the discoverer.
                string[] paths = fileSystem.File.ReadAllLines(xpathFileName);
                var result = new RuleSpecificNodeDiscoverer(paths, xmlCommentInjector);
                return result;
            }

            return null;
        }
    }
}
