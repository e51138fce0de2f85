/*
 * Supplies a migration with a comparison instance built from stored metadata when it has none. It
 * runs the nested comparison metadata pipeline with only the source instance's version and copies
 * the instance that pipeline produces onto the migration context args.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeMigrationContext
{
    using System.Diagnostics.CodeAnalysis;

    using Sitecore.ExpressMigration.Core.Configuration;
    using Sitecore.ExpressMigration.Core.Data.Instance;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext;
    using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

    public class CreateComparisonMetadataInstance : IPipelineProcessor<InitializeMigrationContextArgs>
    {
        protected readonly IPipelineService PipelineService;

        /// <summary>
        /// The parameterless constructor resolves the pipeline service from ServiceLocator; the
        /// other constructor lets callers inject it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CreateComparisonMetadataInstance()
            : this(ServiceLocator.PipelineService)
        {
        }

        public CreateComparisonMetadataInstance(IPipelineService pipelineService)
        {
            Assert.ArgumentNotNull(pipelineService, "pipelineService");

            this.PipelineService = pipelineService;
        }

        public virtual void Process(InitializeMigrationContextArgs args)
        {
            // Skipped when an instance is already set or the migration's UseComparisonInstance
            // flag is true, so this processor never replaces an existing instance.
            if (args.ComparisonInstance != null || args.Migration.UseComparisonInstance)
            {
                return;
            }

            var instanceInfo = new InstanceInfo
            {
                Version = args.Migration.SourceInstanceInfo.Version
            };

            var comparisonArgs = new InitializeComparisonInstanceArgs(instanceInfo);
            PipelineService.RunMetadataPipeline().InitializeComparisonMetadataInstance(comparisonArgs);

            // The nested pipeline must set Instance; the assertion stops the migration from
            // continuing with a null comparison instance.
            Assert.IsNotNull(comparisonArgs.Instance, "Instance should not be null.");

            args.ComparisonInstance = comparisonArgs.Instance;
        }
    }
}
