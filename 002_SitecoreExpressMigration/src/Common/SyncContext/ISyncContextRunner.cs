using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Common.SyncContext
{
  /// <summary>
  /// Runs operations in one synchronization context, its home context.
  /// </summary>
  public interface ISyncContextRunner
  {
    /// <summary>
    /// Null when the runner has no context of its own.
    /// </summary>
    SynchronizationContext HomeContext { get; }

    /// <summary>
    /// Queues the operation and returns at once.
    /// </summary>
    void RunAsync(Action operation);

    /// <summary>
    /// Queues the operation and returns at once; the returned task is not observed.
    /// </summary>
    void RunAsync(Func<Task> operation);

    /// <summary>
    /// Runs the operation at once when called from the home context, otherwise queues it.
    /// </summary>
    void RunSyncOrPost(Action operation);
  }
}
