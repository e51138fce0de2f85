/*
 * Sends each message straight to the UI context and keeps only the newest Capacity of them in an
 * observable list, which Messages exposes. No batching happens here.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using Core.Diagnostics;
  using Core.Migration.Status;
  using Sitecore.ExpressMigration.Common.SyncContext;
  public class DirectUIMessagesCollector : IMigrationMessagesCollector
  {
    private readonly ObservableCollection<string> snapshot = new ObservableCollection<string>();
    private readonly object syncRoot = new object();
    public DirectUIMessagesCollector(int capacity, ISyncContextRunner uiContextRunner)
    {
      Assert.ArgumentInRange(capacity > 0, capacity, nameof(capacity), "Capacity should be greater than zero.");
      Assert.ArgumentNotNull(uiContextRunner, nameof(uiContextRunner));

      this.Capacity = capacity;
      this.UIContextRunner = uiContextRunner;
    }

    public IReadOnlyList<string> Messages => this.snapshot;

    private int Capacity { get; }

    private ISyncContextRunner UIContextRunner { get; }

    public void Add(string newMessage)
    {
      // Null or empty messages are rejected here, before anything is posted.
      Assert.ArgumentNotNullOrEmpty(newMessage, nameof(newMessage));
      this.UIContextRunner.RunSyncOrPost(() => this.AddMessageOnUIThread(newMessage));
    }

    private void AddMessageOnUIThread(string message)
    {
      lock (this.syncRoot)
      {
        this.snapshot.Add(message);

        // Example: with Capacity 3, the fourth message pushes the count to 4, so the oldest is
        // removed and 3 remain.
        if (this.snapshot.Count > this.Capacity)
        {
          this.snapshot.RemoveAt(0);
        }
      }
    }
  }
}
