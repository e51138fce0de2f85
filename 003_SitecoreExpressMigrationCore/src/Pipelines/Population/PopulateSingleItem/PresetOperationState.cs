/*
 * Chooses each item's starting operation state from its modification state and from root IDs
 * registered per database name through AddDatabaseRoots. New items are always queued as
 * Unprocessed. Modified items are checked against the roots of the source database. Deleted items
 * are checked against the comparison database, the only side where they exist. Every other state
 * is Ignored.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  /// <summary>
  /// Decides whether a change starts as Unprocessed or Ignored, based on root items registered per
  /// database.
  /// </summary>
  public class PresetOperationState : IPipelineProcessor<PopulateSingleItemArgs>
  {
    /// <summary>
    /// Registering the same name twice throws, because Dictionary.Add rejects duplicate keys, and
    /// names that differ only in case count as the same key.
    /// </summary>
    public void AddDatabaseRoots([NotNull] string name, [NotNull] IEnumerable<Data.ID> itemRoots)
    {
      Assert.ArgumentNotNullOrEmpty(name, "name");
      Assert.ArgumentNotNull(itemRoots, "itemRoots");

      this.rootsToPreselect.Add(name, itemRoots);
    }

    public void Process([NotNull] PopulateSingleItemArgs args)
    {
      Assert.ArgumentNotNull(args, "args");

      args.ItemOperationState = ShouldBeQueued(args) ? OperationState.Unprocessed : OperationState.Ignored;
    }

    private bool ShouldBeQueued([NotNull] PopulateSingleItemArgs args)
    {
      if (args.ItemModificationState == Data.ModificationState.New)
      {
        return true;
      }

      if (args.ItemModificationState == Data.ModificationState.Modified)
      {
        return this.ShouldChangeBeQueued(args.SourceInfo, args.ItemId);
      }

      if (args.ItemModificationState == Data.ModificationState.Deleted)
      {
        return this.ShouldChangeBeQueued(args.ComparisonInfo, args.ItemId);
      }

      return false;
    }

    // Any item that is a descendant of any root is preselected for queue.
    private bool ShouldChangeBeQueued([NotNull] IItemInfoProvider infoProvider, [NotNull] Data.ID itemId)
    {
      IEnumerable<Data.ID> rootIds;

      // A database with no registered roots queues only New items.
      if (!this.rootsToPreselect.TryGetValue(infoProvider.DatabaseName, out rootIds))
      {
        return false;
      }

      // Example: with roots {A} registered for the source database, a Modified item under A
      // becomes Unprocessed and one outside A becomes Ignored.
      return rootIds.Any(id => infoProvider.IsDescendantOf(itemId, id));
    }

    private readonly Dictionary<string, IEnumerable<Data.ID>> rootsToPreselect = new Dictionary<string, IEnumerable<Data.ID>>(StringComparer.OrdinalIgnoreCase);
  }
}
