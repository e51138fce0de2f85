/*
 * Gives the item-migration arguments an update collector, unless one is already set. The collector
 * gathers operation state and result updates and hands them to
 * args.LocalStorage.UpdateStateAndResult, using BatchSize as its batch size.
 */
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems
{
  public class InitializeUpdateOperationCollector : IPipelineProcessor<MigrateItemsArgs>
  {
    public int BatchSize { get; set; }

    public InitializeUpdateOperationCollector()
    {
      // The default is 10000 updates per batch, and the property can override it before Process
      // runs.
      BatchSize = 10000;
    }

    public void Process(MigrateItemsArgs args)
    {
      if (args.UpdateOperationCollector != null)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.LocalStorage, nameof(args.LocalStorage));

      args.UpdateOperationCollector = new ConcurrentBatchEntityCollector<OperationStateAndResultUpdate>(
        BatchSize,
        args.LocalStorage.UpdateStateAndResult);
    }
  }
}
