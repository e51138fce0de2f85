/*
 * Marks every ancestor of a changed entry as having a modified subtree. It starts from all keys
 * whose modification is not NotModified and moves one tree level up per pass. Each pass sets the
 * parent's flag and queues that parent for the next pass. A changed entry's own flag is not set by
 * this walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
  public class SubtreeModificationArranger : ISubtreeModificationArranger
  {
    public IOperationInfoStorage Storage { get; }

    public SubtreeModificationArranger(IOperationInfoStorage storage)
    {
      Assert.ArgumentNotNull(storage, "storage");

      Storage = storage;
    }

    public void ArrangeTree()
    {
      ArrangeSubtreeModified();
    }

    /// <summary>
    /// Walks upward one tree level per pass, starting from all entries whose modification is not
    /// NotModified.
    /// </summary>
    private void ArrangeSubtreeModified()
    {
      IEnumerable<StorageKey> keys = Storage.GetAllStorageKeys();
      List<StorageKey> queue = keys.Where(
          key => Storage.GetModification(key) != SelectionTreeNodeModification.NotModified
          ).ToList();

      while (queue.Count > 0)
      {
        List<StorageKey> nextLevelQueue = new List<StorageKey>(Math.Max(queue.Count, 1));

        foreach (StorageKey key in queue)
        {
          StorageKey parentKey = Storage.GetParentKey(key);
          // A parent that is already flagged is skipped, so each ancestor is queued at most once
          // even when many descendants change. A key without a valid parent ends its chain.
          // Example: one modified entry three levels deep flags its three ancestors in three
          // passes, and the fourth pass finds no valid parent and leaves the queue empty.
          if (!parentKey.IsValid || Storage.GetSubtreeModified(parentKey))
          {
            continue;
          }

          Storage.SetSubtreeModified(parentKey, true);
          nextLevelQueue.Add(parentKey);
        }

        queue = nextLevelQueue;
      }
    }

  }
}
