/*
 * Reconciles volatile items between the two databases once item operations are in local storage.
 * Source volatile operations are read from storage and handed to the inspector together with both
 * info providers. Each returned match pairs a comparison operation with a source operation. For
 * each pair, the comparison item's parent is re-pointed in storage to the source item. Source
 * child operations that differ only by parent are reset to Equal, and the source volatile item's
 * own state is recomputed from hashes. Both changes are written in one state update. Finally,
 * every matched comparison operation is deleted from storage.
 */
using System.Collections.Generic;
using System.Linq;

using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.VolatileItems;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class MatchVolatileItems : IPipelineProcessor<PopulateItemsArgs>
  {
    private readonly IVolatileItemInspector volatileInspector;

    public MatchVolatileItems(IVolatileItemInspector volatileInspector)
    {
        Assert.ArgumentNotNull(volatileInspector, "volatileInspector");
        this.volatileInspector = volatileInspector;
    }

    public virtual void Process(PopulateItemsArgs args)
    {
      Assert.ArgumentNotNull(args, "args");

      // ToList reads the whole result once, so the matcher receives a materialized list rather
      // than a lazy sequence.
      var sourceOperations = args.ItemOperationsStorage.GetVolatileOperationsLazy(args.SourceInfo.DatabaseName, QueryConcurrencyMode.Exclusive).ToList();

      var volatileMatches = volatileInspector.MatchComparisonAndSourceOperations(sourceOperations, args.ComparisonInfo, args.SourceInfo);

      foreach (var match in volatileMatches)
      {
        var comparisonOperation = match.ComparisonOperation;
        var sourceOperation = match.SourceOperation;

        // Comparison item volatile paths must be updated with source parentId.
        args.ItemOperationsStorage.UpdateParentId(comparisonOperation.ItemId, sourceOperation.ItemId);

        // The child updates come first and the volatile item's own update is appended, so a single
        // FlushUpdates call writes both.
        var updatedOperations = UpdateChildrenState(comparisonOperation, sourceOperation, args);
        updatedOperations.Add(UpdateVolatileItemState(comparisonOperation, sourceOperation, args));

        FlushUpdates(updatedOperations, args.ItemOperationsStorage);
      }

      // Comparison item values must be excluded.
      args.ItemOperationsStorage.Delete(volatileMatches.Select(p => p.ComparisonOperation.Id));
    }

    /// <summary>
    /// Writes only each operation's ID, modification state and operation state, in one storage
    /// call; other fields changed on these objects are not persisted here.
    /// </summary>
    private void FlushUpdates(List<ItemOperation> updatedOperations, IItemOperationsStorage storage)
    {
      storage.UpdateModificationAndOperationState(updatedOperations.Select(o => new ModificationAndOperationStateUpdate(o.Id, o.ModificationState, o.State)));
    }

    /// <summary>
    /// Returns the source operations stored under the source item that can be downgraded to Equal.
    /// A child qualifies when its comparison row sits under the matched comparison item and its two
    /// row hashes match. Example: child C was marked Modified only because its parent IDs differed;
    /// it sits under comparison item X, which matched source item Y, and its hashes are equal, so C
    /// becomes Equal and Unprocessed.
    /// </summary>
    private List<ItemOperation> UpdateChildrenState(ItemOperation comparisonOperation, ItemOperation sourceOperation, PopulateItemsArgs args)
    {
      var childrenUpdates = new List<ItemOperation>();

      var childrenOperations = args.ItemOperationsStorage.GetOperations(args.SourceInfo.DatabaseName, sourceOperation.ItemId);

      foreach (var childOperation in childrenOperations)
      {
        // Only Modified children can be downgraded; New, Deleted and Equal children are left as
        // they are.
        if (childOperation.ModificationState != ModificationState.Modified)
        {
          continue;
        }

        // The child's Guid is wrapped in an ID so the same row can be looked up in both databases.
        var itemId = new ID(childOperation.ItemId);

        var comparisonChildItem = args.ComparisonInfo.GetItemRow(itemId);
        var sourceChildItem = args.SourceInfo.GetItemRow(itemId);

        // Only children that sit under the matched comparison item in the comparison database
        // qualify.
        if (comparisonChildItem.ParentId.Guid != comparisonOperation.ItemId)
        {
          continue;
        }

        var comparisonHash = args.ComparisonInfo.GetItemHash(comparisonChildItem);
        var sourceHash = args.SourceInfo.GetItemHash(sourceChildItem);
        // Different hashes mean the content itself differs, so the child stays Modified.
        if (!comparisonHash.Equals(sourceHash))
        {
          continue;
        }

        // If the only difference between items is their parents, item will be ignored.
        childOperation.State = OperationState.Unprocessed;
        childOperation.ModificationState = ModificationState.Equal;

        childrenUpdates.Add(childOperation);
      }

      return childrenUpdates;
    }

    /// <summary>
    /// Resets the source volatile item to Unprocessed and recomputes its modification state from
    /// both hashes, looked up by item ID; this comparison ignores case.
    /// </summary>
    private ItemOperation UpdateVolatileItemState(ItemOperation comparisonOperation, ItemOperation sourceOperation, PopulateItemsArgs args)
    {
      var comparisonHash = args.ComparisonInfo.GetItemHash(new ID(comparisonOperation.ItemId));
      var sourceHash = args.SourceInfo.GetItemHash(new ID(sourceOperation.ItemId));

      sourceOperation.State = OperationState.Unprocessed;
      sourceOperation.ModificationState = comparisonHash.EqualsOrdinalIgnoreCase(sourceHash) ? ModificationState.Equal : ModificationState.Modified;

      return sourceOperation;
    }
  }
}
