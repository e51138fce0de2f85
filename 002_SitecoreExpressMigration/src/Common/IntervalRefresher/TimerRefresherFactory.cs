using System;
using System.Threading;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Common.IntervalRefresher
{
  /// <summary>
  /// Creates refreshers driven by a thread-pool timer, so the refresh action runs on pool threads.
  /// </summary>
  public class TimerRefresherFactory : IIntervalRefresherFactory
  {
    public IIntervalRefresher CreateActivatedRefresher(int intervalMs, Action refresh)
    {
      Assert.ArgumentNotNull(refresh, nameof(refresh));
      return new TimerRefresher(intervalMs, refresh);
    }

    private class TimerRefresher : IIntervalRefresher
    {
      private readonly Timer timer;

      public TimerRefresher(int intervalMs, Action refresh)
      {
        this.timer = new Timer(_ => refresh(), null, intervalMs, intervalMs);
      }

      public void Dispose()
      {
        this.timer.Dispose();
      }
    }
  }
}
