/*
 * Loads the item's row from each database the item exists in, keeping any row already set on the
 * args.
 */
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class FetchItemRecord : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process([NotNull] PopulateSingleItemArgs args)
    {
      // An item that exists in both databases gets both rows; a one-sided item leaves the other
      // row null.
      if (args.ItemExistence != EntityExistence.ComparisonOnly && args.SourceItemRow == null)
      {
        args.SourceItemRow = args.SourceInfo.GetItemRow(args.ItemId);
      }

      if (args.ItemExistence != EntityExistence.SourceOnly && args.ComparisonItemRow == null)
      {
        args.ComparisonItemRow = args.ComparisonInfo.GetItemRow(args.ItemId);
      }
    }
  }
}
