/*
 * Puts a ConcurrentBatchEntityCollector on the args, built with BatchSize (default 10000) and the
 * item operations storage's Insert as its target.
 */
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class InitializeItemOperationCollector : IPipelineProcessor<PopulateItemsArgs>
  {
    public int BatchSize { get; set; }

    public InitializeItemOperationCollector()
    {
      this.BatchSize = 10000;
    }

    public virtual void Process(PopulateItemsArgs args)
    {
      // An existing collector is kept, so a collector supplied beforehand is never replaced.
      if (args.OperationCollector == null)
      {
        args.OperationCollector = new ConcurrentBatchEntityCollector<ItemOperation>(BatchSize, args.ItemOperationsStorage.Insert);
      }
    }
  }
}
