using System;
using System.Threading;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Common.SyncContext
{
  /// <summary>
  /// Runs operations in the synchronization context current at the time of the call (the UI
  /// context when called from the UI thread), or on the thread pool when there is none.
  /// </summary>
  public class CurrentContextRunner : ISyncContextRunner
  {
    public SynchronizationContext HomeContext => SynchronizationContext.Current;

    public void RunAsync(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));

      var context = SynchronizationContext.Current;
      if (context == null)
      {
        Task.Run(operation);
        return;
      }

      context.Post(_ => operation(), null);
    }

    public void RunAsync(Func<Task> operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      this.RunAsync(() => { operation(); });
    }

    public void RunSyncOrPost(Action operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));
      operation();
    }
  }
}
