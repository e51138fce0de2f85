/*
 * Builds the pipeline identified by a group and a name, the same pair the pipeline service takes.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
    public interface IPipelinesFactory
    {
        IPipeline CreatePipeline(string pipelineGroup, string pipelineName);
    }
}
