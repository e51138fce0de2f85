namespace Sitecore.ExpressMigration.Tests.Start
{
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

  /// <summary>
  /// A pipeline service that runs nothing and records the "group.name" of each pipeline it is asked to run.
  /// </summary>
  public class RecordingPipelineService : IPipelineService
  {
    public List<string> Names { get; } = new List<string>();

    public void Run<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
    {
      this.Names.Add(pipelineGroup + "." + pipelineName);
    }

    public Task RunAsync<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
    {
      this.Names.Add(pipelineGroup + "." + pipelineName);
      return Task.CompletedTask;
    }
  }
}
