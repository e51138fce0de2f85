/*
 * Migrates each configuration file that exists only in the source instance. For every added file
 * it clones the loaded XML and passes that copy, with the target location, discoverer and
 * versions, to the inherited MigrateConfigurationFile. Each file is then counted on the status
 * writer as either processed or failed.
 */
using System;
using System.Xml;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
    public class MigrateAddedConfigurationFiles : MigrateConfigurationProcessor
    {
        public MigrateAddedConfigurationFiles() : this(ServiceLocator.PipelineService)
        {
        }

        public MigrateAddedConfigurationFiles(IPipelineService pipelineService) : base(pipelineService)
        {
        }

        public override void Process(MigrateConfigurationFilesArgs args)
        {
            // The assertion sits outside the loop's try, so a missing discoverer throws out of
            // Process instead of being counted as a failed file.
            Assert.PipelineArgsMemberIsNotNull(args.RuleSpecificNodeDiscoverer, nameof(args.RuleSpecificNodeDiscoverer));

            foreach (var addedFile in args.ConfigurationSetMatch.AddedFiles)
            {
                try
                {
                    // Because of the clone, anything done while migrating works on a copy and not
                    // on the document that Content() returned.
                    var configurationContent = (XmlDocument)addedFile.Content().Clone();
                    this.MigrateConfigurationFile(args.TargetLocation, args.RuleSpecificNodeDiscoverer, args.SourceVersion,
                        args.TargetVersion, addedFile.KeyRelativeFileName, configurationContent);

                    args.StatusWriter.IncreaseProcessedUnitCount(1);
                }

                catch (Exception ex)
                {
                   // A failure is recorded with its exception, and the loop goes on to the next
                   // added file, so one bad file does not stop the rest.
                   args.StatusWriter.IncreaseFailedUnitCount(1, ex);
                }
            }
        }
    }
}
