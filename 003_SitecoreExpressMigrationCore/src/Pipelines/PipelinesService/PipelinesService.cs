/*
 * Runs pipelines looked up by group and name. A pipeline holds an indexed, read-only list of
 * processors. Each processor wraps an untyped processor object and a flag saying whether it still
 * runs after the pipeline is aborted. IsAsync tells which Run variant suits the pipeline.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
    public interface IPipelineService
    {
        void Run<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs;

        Task RunAsync<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs;
    }

    public interface IPipeline
    {
        bool IsAsync { get; }

        IReadOnlyList<ICoreProcessor> Processors { get; }

        void Run<T>(T args) where T : PipelineArgs;

        Task RunAsync<T>(T args) where T : PipelineArgs;
    }

    public interface ICoreProcessor
    {
        object ProcessorObject { get; }

        bool RunIfAborted { get; }
    }
}
