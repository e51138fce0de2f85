/*
 * Fills in a missing parent ID or name from the item's row: the comparison row for comparison-only
 * items, and the source row otherwise.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class ResolveParentIdAndName : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process([NotNull] PopulateSingleItemArgs args)
    {
      // Values already set by a caller or an earlier step are kept.
      if (args.ParentItemId != null && args.ItemName != null)
      {
        return;
      }

      ItemRow itemRow;

      // A comparison-only item has no source row, so its parent and name come from the comparison
      // database.
      if (args.ItemExistence == EntityExistence.ComparisonOnly)
      {
        Assert.PipelineArgsMemberIsNotNull(args.ComparisonItemRow, "ComparisonItemRow");

        itemRow = args.ComparisonItemRow;
      }
      else
      {
        Assert.PipelineArgsMemberIsNotNull(args.SourceItemRow, "SourceItemRow");

        itemRow = args.SourceItemRow;
      }

      if (args.ParentItemId == null)
      {
        args.ParentItemId = itemRow.ParentId;
      }

      if (args.ItemName == null)
      {
        args.ItemName = itemRow.Name;
      }
    }
  }
}
