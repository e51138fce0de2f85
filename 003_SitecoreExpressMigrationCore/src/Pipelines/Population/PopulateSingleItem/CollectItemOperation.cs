/*
 * Pipeline step that records an item change as an ItemOperation in the args' operation collector.
 * It first asserts that the parent id, the name and the modification state are resolved. The
 * operation state is copied from args rather than derived here.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  [PipelineProcessor]
  public class CollectItemOperation : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process(PopulateSingleItemArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.ParentItemId, nameof(args.ParentItemId));
      Assert.PipelineArgsMemberIsNotNullOrEmpty(args.ItemName, nameof(args.ItemName));
      Assert.IsTrue(args.ItemModificationState != Data.ModificationState.Unknown, "Modification state is not resolved.");

      var itemOperation = new ItemOperation
      {
        Database = args.SourceInfo.DatabaseName,
        ItemId = args.ItemId.Guid,
        Name = args.ItemName,
        ModificationState = args.ItemModificationState,
        ParentId = args.ParentItemId.Guid,
        State = args.ItemOperationState
      };

      args.OperationCollector.Collect(itemOperation);
    }
  }
}
