using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
  /// <summary>
  /// Runs pipelines by group and name. Each pipeline is created by the factory on its first run
  /// and then reused, also by callers running it from several threads at once.
  /// </summary>
  public class PipelineService : IPipelineService
  {
    private readonly ConcurrentDictionary<(string, string), Lazy<IPipeline>> pipelines = new ConcurrentDictionary<(string, string), Lazy<IPipeline>>();
    private readonly IPipelinesFactory pipelinesFactory;

    public PipelineService([NotNull] IPipelinesFactory pipelinesFactory)
    {
      Assert.ArgumentNotNull(pipelinesFactory, nameof(pipelinesFactory));

      this.pipelinesFactory = pipelinesFactory;
    }

    public void Run<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(args, nameof(args));

      this.GetPipeline(pipelineGroup, pipelineName).Run(args);
    }

    public Task RunAsync<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(args, nameof(args));

      return this.GetPipeline(pipelineGroup, pipelineName).RunAsync(args);
    }

    private IPipeline GetPipeline(string pipelineGroup, string pipelineName)
    {
      Assert.ArgumentNotNullOrEmpty(pipelineGroup, nameof(pipelineGroup));
      Assert.ArgumentNotNullOrEmpty(pipelineName, nameof(pipelineName));

      // Lazy makes concurrent first runs create the pipeline, and so its processors, only once.
      return this.pipelines
        .GetOrAdd((pipelineGroup, pipelineName), key => new Lazy<IPipeline>(() => this.pipelinesFactory.CreatePipeline(key.Item1, key.Item2)))
        .Value;
    }
  }
}
