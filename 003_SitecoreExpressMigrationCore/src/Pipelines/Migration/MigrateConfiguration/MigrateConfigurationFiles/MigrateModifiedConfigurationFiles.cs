/*
 * Migrates configuration files that exist in both the source and the comparison sets. Process
 * walks the patch-generated group with the patch resolver, then the diff-generated group with the
 * diff resolver. For each file it runs the compare pipeline to get a difference document. When one
 * comes back, it passes that document to the inherited MigrateConfigurationFile under the file's
 * target path. Each file is counted once on the status writer, as processed or failed, so one bad
 * file does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.CompareConfigurationFiles;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
    public class MigrateModifiedConfigurationFiles : MigrateConfigurationProcessor
    {
        public MigrateModifiedConfigurationFiles() : this(ServiceLocator.PipelineService)
        {
        }

        public MigrateModifiedConfigurationFiles(IPipelineService pipelineService) : base(pipelineService)
        {
        }

        public override void Process(MigrateConfigurationFilesArgs args)
        {
            this.ProcessConfigurationSet(args, args.ConfigurationSetMatch.PatchGeneratedFiles, args.PatchResolver);
            this.ProcessConfigurationSet(args, args.ConfigurationSetMatch.DiffGeneratedFiles, args.DiffResolver);
        }

        /// <summary>
        /// Builds compare args from the container's source and comparison content and runs the
        /// compare-configuration-files pipeline. It returns whatever difference that pipeline left
        /// in the args, which may be null. Being virtual, it can be overridden to supply the
        /// difference another way.
        /// </summary>
        protected virtual XmlDocument TryToResolveConfigurationDifference(IConfigurationFilesContainer configurationFilesContainer,
            IConfigurationDifferenceResolver differenceResolver)
        {
            Assert.ArgumentNotNull(configurationFilesContainer, nameof(configurationFilesContainer));
            Assert.ArgumentNotNull(differenceResolver, nameof(differenceResolver));

            try
            {
                var compareArgs =
                    new CompareConfigurationFilesArgs(differenceResolver, configurationFilesContainer.SourceContent(),
                        configurationFilesContainer.ComparisonContent());

                PipelineRunners.RunPipeline(PipelineService)
                    .MigrationConfiguration.CompareConfigurationFiles(compareArgs);

                return compareArgs.ConfigurationDifference;
            }
            catch (Exception ex)
            {
                // Every failure is rewrapped with the file's target path, so the failure recorded
                // on the status writer names the file.
                throw new InvalidOperationException(
                    $"Could not extract difference for file: {configurationFilesContainer.TargetRelativeFilePath}", ex);
            }
        }

        private void ProcessConfigurationSet(MigrateConfigurationFilesArgs args, ICollection<IConfigurationFilesContainer> configurationFilesSet, IConfigurationDifferenceResolver differenceResolver)
        {
            // This check runs once per group, before the loop and outside its try. A missing
            // discoverer therefore throws out of Process instead of being counted as a failed
            // file.
            Assert.PipelineArgsMemberIsNotNull(args.RuleSpecificNodeDiscoverer, nameof(args.RuleSpecificNodeDiscoverer));

            foreach (var configurationFilesContainer in configurationFilesSet)
            {
                try
                {
                    var difference = this.TryToResolveConfigurationDifference(configurationFilesContainer, differenceResolver);

                    // A null difference means nothing is written, but the file is still counted as
                    // processed below.
                    if (difference != null)
                        this.MigrateConfigurationFile(args.TargetLocation, args.RuleSpecificNodeDiscoverer, args.SourceVersion,
                            args.TargetVersion, configurationFilesContainer.TargetRelativeFilePath, difference);

                    args.StatusWriter.IncreaseProcessedUnitCount(1);

                }
                catch (Exception ex)
                {
                    args.StatusWriter.IncreaseFailedUnitCount(1, ex);
                }
            }
        }
    }
}
