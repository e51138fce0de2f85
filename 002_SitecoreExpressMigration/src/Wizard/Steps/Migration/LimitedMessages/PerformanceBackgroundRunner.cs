/*
 * Runs queued operations on dedicated background threads while in performance mode, and on the
 * thread pool afterwards. AddWorker starts one thread per call, and each thread loops, taking
 * operations from the shared queue under a lock. DisablePerformanceMode moves the pending queue to
 * the thread pool, clears the activation flag and wakes the threads so they exit. Operations
 * submitted after that go straight to Task.Run.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using System.Threading.Tasks;
  using Sitecore.ExpressMigration.Common.SyncContext;
  using Core.Diagnostics;

  public class PerformanceBackgroundRunner : IPerformanceBackgroundRunner, ISyncContextRunner
  {
    private readonly object syncRoot = new object();
    private volatile bool customPoolActivated = true;
    /// <summary>
    /// 1 means performance mode is on; it is flipped to 0 once, atomically.
    /// </summary>
    private int performanceMode = 1;

    private Queue<Action> Queue { get; } = new Queue<Action>();

    /// <summary>
    /// Has no synchronization context of its own.
    /// </summary>
    public SynchronizationContext HomeContext => null;

    public void AddWorker()
    {
      if (this.customPoolActivated)
      {
        var workerThread = new Thread(this.ProcessQueued)
        {
          IsBackground = true
        };
        workerThread.Start();
      }
    }

    public void DisablePerformanceMode()
    {
      // Only the first call passes this check; any later call returns at once.
      if (Interlocked.CompareExchange(ref this.performanceMode, 0, 1) != 1)
      {
        return;
      }

      Task.Run(() =>
      {
        lock (this.syncRoot)
        {
          foreach (Action queued in this.Queue)
          {
            Task.Run(queued);
          }

          this.Queue.Clear();
          this.customPoolActivated = false;
          // Wakes every waiting worker so that it sees the cleared flag and exits.
          Monitor.PulseAll(this.syncRoot);
        }
      });
    }

    public void RunAsync(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      this.RunImpl(operation);
    }

    public void RunAsync(Func<Task> operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      // The returned task is not awaited, so a worker is freed once the delegate returns its task,
      // even if that task has not finished.
      this.RunImpl(() => operation());
    }

    public void RunSyncOrPost(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      // Never runs synchronously; it queues just like RunAsync.
      this.RunImpl(operation);
    }

    private void ProcessQueued()
    {
      while (true)
      {
        Action operation;
        lock (this.syncRoot)
        {
          // Checked before the queue, so workers stop even if operations are still waiting.
          if (!this.customPoolActivated)
          {
            break;
          }

          if (this.Queue.Count == 0)
          {
            // Wait releases the lock until a Pulse or PulseAll, then the loop checks the flag and
            // the queue again.
            Monitor.Wait(this.syncRoot);
            continue;
          }

          operation = this.Queue.Dequeue();
        }

        // Runs outside the lock so that other workers and submitters are not blocked.
        operation();
      }
    }

    private void RunImpl(Action operation)
    {
      lock (this.syncRoot)
      {
        if (this.customPoolActivated)
        {
          this.Queue.Enqueue(operation);
          // Wakes one waiting worker for the new item.
          Monitor.Pulse(this.syncRoot);
          return;
        }
      }

      Task.Run(operation);
    }
  }
}
