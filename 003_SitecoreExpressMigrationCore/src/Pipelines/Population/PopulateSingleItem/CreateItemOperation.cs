/*
 * Builds the ItemOperation for one item from the resolved parent, name, modification state and
 * operation state, and stores it on the args for the plugin step.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class CreateItemOperation : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process([NotNull] PopulateSingleItemArgs args)
    {
      // Parent and name come from ResolveParentIdAndName and the state from the resolver steps, so
      // those steps must run first.
      Assert.PipelineArgsMemberIsNotNull(args.ParentItemId, "ParentItemId");
      Assert.PipelineArgsMemberIsNotNullOrEmpty(args.ItemName, "ItemName");
      Assert.IsTrue(args.ItemModificationState != 0, "Modification state is not resolved.");

      // Database is the source database's name even for Deleted items whose row came from the
      // comparison side.
      var itemOperation = new ItemOperation
        {
          Database = args.SourceInfo.DatabaseName,
          ItemId = args.ItemId.Guid,
          Name = args.ItemName,
          ModificationState = args.ItemModificationState,
          ParentId = args.ParentItemId.Guid,
          State = args.ItemOperationState
        };

      args.ItemOperation = itemOperation;
    }
  }
}
