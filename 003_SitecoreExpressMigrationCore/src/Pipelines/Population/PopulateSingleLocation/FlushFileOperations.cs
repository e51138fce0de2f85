/*
 * Pushes the file operations still held by the args' collector out through its Flush;
 * InitializeFileOperationCollector must already have set the collector.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation
{
  public class FlushFileOperations : IPipelineProcessor<PopulateSingleLocationArgs>
  {
    public virtual void Process(PopulateSingleLocationArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.OperationCollector, "OperationCollector");

      args.OperationCollector.Flush();
    }
  }
}
