/*
 * Collector with no buffering: each entity goes straight to the callback, so Flush has nothing to
 * do.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Collections
{
  public class DirectEntityCollector<T> : IEntityCollector<T>
  {
    private readonly Action<T> flushAction;

    public DirectEntityCollector(Action<T> flushAction)
    {
      Assert.ArgumentNotNull(flushAction, nameof(flushAction));
      this.flushAction = flushAction;
    }

    public void Collect(T operation)
    {
      this.flushAction(operation);
    }

    public void Flush()
    {
    }
  }
}
