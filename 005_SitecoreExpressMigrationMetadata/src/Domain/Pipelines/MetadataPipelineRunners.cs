/*
 * Lets callers write pipelineService.RunMetadataPipeline() followed by a pipeline method to start
 * the metadata pipelines by name. The extension wraps the service in a small struct whose methods
 * each forward to IPipelineService.Run with a fixed pipeline name.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance;
    using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

    public static class MetadataPipelineRunners
    {
        public static MetadataPipelines RunMetadataPipeline(this IPipelineService pipelineService)
        {
            Assert.ArgumentNotNull(pipelineService, "pipelineService");

            var result = new MetadataPipelines(pipelineService);
            return result;
        }

        /// <summary>
        /// A struct that holds only the service reference, so the call chain creates no extra heap
        /// object.
        /// </summary>
        public struct MetadataPipelines
        {
            private readonly IPipelineService pipelineService;

            public MetadataPipelines(IPipelineService pipelineService)
            {
                Assert.ArgumentNotNull(pipelineService, "pipelineService");

                this.pipelineService = pipelineService;
            }

            public void InitializeComparisonMetadataInstance(InitializeComparisonInstanceArgs args)
            {
                // This name string has to match the pipeline's registered name; nothing here
                // checks that it does.
                pipelineService.Run("initialize.initializeComparisonMetadataInstance", args);
            }

            public void InitializeEtalonMetadataInstance(InitializeEtalonInstanceArgs args)
            {
                pipelineService.Run("initialize.initializeEtalonMetadataInstance", args);
            }
        }
    }
}
