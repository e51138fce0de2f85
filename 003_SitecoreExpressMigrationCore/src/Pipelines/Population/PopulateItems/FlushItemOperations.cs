/*
 * Pushes the item operations still held by the args' collector out through its Flush; an earlier
 * step must already have placed the collector on the args.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class FlushItemOperations : IPipelineProcessor<PopulateItemsArgs>
  {
    public virtual void Process(PopulateItemsArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.OperationCollector, "OperationCollector");

      args.OperationCollector.Flush();
    }
  }
}
