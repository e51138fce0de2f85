/*
 * Decides Equal or Modified for an unresolved item that exists in both databases by comparing its
 * parent IDs and its two row hashes; the source hash is kept on the args.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class ResolveItemModificationStateByHash : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process(PopulateSingleItemArgs args)
    {
      if (args.ItemModificationState != 0 || args.ItemExistence != EntityExistence.Both)
      {
        return;
      }

      args.ItemModificationState = AreItemsEqual(args) ? ModificationState.Equal : ModificationState.Modified;
    }

    private bool AreItemsEqual(PopulateSingleItemArgs args)
    {
      // Both rows come from FetchItemRecord, which must run earlier.
      Assert.PipelineArgsMemberIsNotNull(args.ComparisonItemRow, "ComparisonItemRow");
      Assert.PipelineArgsMemberIsNotNull(args.SourceItemRow, "SourceItemRow");

      var comparisonHash = args.ComparisonInfo.GetItemHash(args.ComparisonItemRow);
      var sourceHash = args.SourceInfo.GetItemHash(args.SourceItemRow);

      // The hash is stored before the parent check, so it is set even when a moved item returns
      // early.
      args.ItemHashInSource = sourceHash;

      // A differing parent makes the item Modified even when the hashes match; MatchVolatileItems
      // can later reset such children to Equal.
      if (args.ComparisonItemRow.ParentId != args.SourceItemRow.ParentId)
      {
        return false;
      }

      return comparisonHash.Equals(args.ItemHashInSource);
    }
  }
}
