/*
 * Runs work on the UI dispatcher captured at construction. One priority is used both for queued
 * work and for the HomeContext it exposes. RunSyncOrPost runs at once on the dispatcher thread and
 * queues otherwise.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Common.SyncContext
{
  /// <summary>
  /// Runs operations on the application's UI dispatcher with the given priority.
  /// </summary>
  public class UISyncContextRunner : ISyncContextRunner
  {
    public UISyncContextRunner(DispatcherPriority priority)
    {
      // Application.Current is read here, so the runner must be created after the WPF application
      // exists.
      this.Dispatcher = Application.Current.Dispatcher;
      this.Priority = priority;
      this.HomeContext = new DispatcherSynchronizationContext(this.Dispatcher, priority);
    }

    public SynchronizationContext HomeContext { get; }

    private Dispatcher Dispatcher { get; }

    private DispatcherPriority Priority { get; }

    public void RunAsync(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      this.Dispatcher.InvokeAsync(operation, this.Priority);
    }

    public void RunAsync(Func<Task> operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      // Only the start of the async operation runs on the dispatcher; the returned task is
      // dropped.
      this.RunAsync(() => { operation(); });
    }

    public void RunSyncOrPost(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      if (this.Dispatcher.CheckAccess())
      {
        operation();
        return;
      }

      this.RunAsync(operation);
    }
  }
}
