/*
 * Collects migration messages from any thread and passes them to a UI-bound list in batches, not
 * one by one. The first Add of a batch creates a bounded collector and schedules a delayed
 * propagation on the background runner. Later Adds go into the same collector until the
 * propagation detaches it, and the next Add then starts a new batch. The propagation merges the
 * batch into Snapshot on the UI context, so the list never holds more than Capacity messages.
 * Messages exposes that same list, so readers only see changes made on the UI context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Common.Delay;
using Sitecore.ExpressMigration.Common.SyncContext;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using System;

  public class AggregatingUIMessagesCollector : IMigrationMessagesCollector
  {
    /// <summary>
    /// Guards CurrentCollector, which is swapped between Add and the propagation.
    /// </summary>
    private readonly object syncRoot = new object();
    /// <summary>
    /// Lets only one propagation at a time take a batch and hand it to the UI runner.
    /// </summary>
    private readonly object snapshotSyncRoot = new object();

    public AggregatingUIMessagesCollector(
      int capacity,
      IDelayer delayer,
      ISyncContextRunner uiContextRunner,
      ISyncContextRunner backgroundContextRunner)
        : this(capacity, delayer, uiContextRunner, backgroundContextRunner, new ExtendedObservableCollection<string>())
    {
    }

    protected AggregatingUIMessagesCollector(
      int capacity,
      IDelayer delayer,
      ISyncContextRunner uiContextRunner,
      ISyncContextRunner backgroundContextRunner,
      ExtendedObservableCollection<string> snapshot)
    {
      Assert.ArgumentInRange(capacity > 0, capacity, nameof(capacity), "Capacity should be greater than zero.");
      Assert.ArgumentNotNull(delayer, nameof(delayer));
      Assert.ArgumentNotNull(uiContextRunner, nameof(uiContextRunner));
      Assert.ArgumentNotNull(backgroundContextRunner, nameof(backgroundContextRunner));
      Assert.ArgumentNotNull(snapshot, nameof(snapshot));

      this.Capacity = capacity;
      this.Delayer = delayer;
      this.UIContextRunner = uiContextRunner;
      this.BackgroundContextRunner = backgroundContextRunner;
      this.Snapshot = snapshot;
    }

    public IReadOnlyList<string> Messages => this.Snapshot;

    private ISyncContextRunner BackgroundContextRunner { get; }

    private int Capacity { get; }

    /// <summary>
    /// Null between batches; a non-null value means a propagation is already scheduled for it.
    /// </summary>
    private LimitedEntriesCollector<string> CurrentCollector { get; set; }

    private IDelayer Delayer { get; }

    private ExtendedObservableCollection<string> Snapshot { get; }

    private ISyncContextRunner UIContextRunner { get; }

    public void Add(string newMessage)
    {
      lock (this.syncRoot)
      {
        if (this.CurrentCollector != null)
        {
          this.CurrentCollector.Add(newMessage);
        }
        else
        {
          // Holds at most Capacity entries; older ones in a burst are overwritten.
          this.CurrentCollector = new LimitedEntriesCollector<string>(this.Capacity) { newMessage };
          // Scheduled only once per batch, and from inside the lock, so each batch gets exactly
          // one propagation.
          this.BackgroundContextRunner.RunAsync(this.PropagateSnapshotDelayedAsync);
        }
      }
    }

    private async Task PropagateSnapshotDelayedAsync()
    {
      // Messages added during this delay join the same batch.
      await this.Delayer.MakeDelayAsync().ConfigureAwait(false);

      lock (this.snapshotSyncRoot)
      {
        LimitedEntriesCollector<string> collectedEntries;
        lock (this.syncRoot)
        {
          Assert.IsNotNull(this.CurrentCollector, "{0} != null - should be created by {1}.".FormatWith("CurrentCollector", nameof(this.Add)));
          collectedEntries = this.CurrentCollector;
          // Clearing the field makes the next Add start a fresh batch and schedule its own
          // propagation.
          this.CurrentCollector = null;
        }

        this.UIContextRunner.RunSyncOrPost(() =>
          {
            var collectedCount = collectedEntries.Count;
            // A full batch is already the newest Capacity messages, so it replaces the whole list.
            if (collectedCount == this.Capacity)
            {
              this.Snapshot.ReplaceAllItems(collectedEntries);
              return;
            }

            // Example: Capacity 5, Snapshot holds 4, batch holds 3, so there is room for only 1.
            int freeSpaceInSnapshot = this.Capacity - this.Snapshot.Count;
            if (freeSpaceInSnapshot >= collectedCount)
            {
              this.Snapshot.AddRange(collectedEntries.GetAll());
              return;
            }

            // Continuing the example, 3 - 1 = 2 of the oldest items are removed, then the 3 new
            // ones are appended, which leaves 5.
            int mustBeDeletedFromSnapshot = collectedCount - freeSpaceInSnapshot;
            this.Snapshot.RemoveRange(0, mustBeDeletedFromSnapshot);
            this.Snapshot.AddRange(collectedEntries.GetAll());
          });
      }
    }
  }
}
