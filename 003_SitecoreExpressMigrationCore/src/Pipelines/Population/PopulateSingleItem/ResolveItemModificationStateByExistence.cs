/*
 * Sets an item's modification state from existence alone when no earlier step has set it:
 * source-only items become New and comparison-only items become Deleted.
 */
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class ResolveItemModificationStateByExistence : IPipelineProcessor<PopulateSingleItemArgs>
  {
    public virtual void Process(PopulateSingleItemArgs args)
    {
      if (args.ItemModificationState != 0)
      {
        return;
      }

      // Items present in both databases stay at zero here, leaving them for the hash step.
      switch (args.ItemExistence)
      {
        case EntityExistence.SourceOnly:
          args.ItemModificationState = ModificationState.New;
          return;

        case EntityExistence.ComparisonOnly:
          args.ItemModificationState = ModificationState.Deleted;
          return;
      }
    }
  }
}
