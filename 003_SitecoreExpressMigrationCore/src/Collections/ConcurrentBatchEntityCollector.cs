/*
 * Buffers entities and passes them to FlushAction in batches, for callers on several threads.
 * Collect adds under the shared read lock and starts a non-forced flush once the batch holds
 * BatchSize items, while Flush forces out any non-empty batch. Each flush holds the write lock
 * while FlushAction runs, then swaps in a new batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Collections
{
  public class ConcurrentBatchEntityCollector<T> : IEntityCollector<T>
  {
    protected readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

    public ConcurrentBatchEntityCollector(int batchSize, Action<IEnumerable<T>> flushAction)
    {
      Assert.ArgumentCondition(batchSize > 0, nameof(batchSize), "should be more than 0");
      Assert.ArgumentNotNull(flushAction, nameof(flushAction));

      this.BatchSize = batchSize;
      this.FlushAction = flushAction;
      this.Batch = new ConcurrentCollector<T>(1);

      this.InitBatch();
    }

    public int BatchSize { get; }

    public Action<IEnumerable<T>> FlushAction { get; }

    protected ConcurrentCollector<T> Batch { get; set; }

    public void Collect(T operation)
    {
      // This count is read outside the lock, so several threads can add past BatchSize before one
      // of them flushes; FlushImpl checks the count again under the write lock.
      if (this.Batch.Count >= this.BatchSize)
        this.FlushImpl(false);

      this.locker.EnterReadLock();
      try
      {
        this.Batch.Add(operation);
      }
      finally
      {
        this.locker.ExitReadLock();
      }
    }

    public void Flush()
    {
      this.FlushImpl(true);
    }

    protected void FlushImpl(bool force)
    {
      this.locker.EnterWriteLock();
      try
      {
        var currentCount = this.Batch.Count;

        // With BatchSize 100, a non-forced flush fires only at 100 or more items, and a forced one
        // at 1 or more.
        if ((force && currentCount > 0) || currentCount >= this.BatchSize)
        {
          this.FlushAction(this.Batch);
          this.InitBatch();
        }
      }
      finally
      {
        this.locker.ExitWriteLock();
      }
    }

    private void InitBatch()
    {
      this.Batch = new ConcurrentCollector<T>(this.BatchSize + 20);
    }
  }
}
