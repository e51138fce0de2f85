using System;

namespace Sitecore.ExpressMigration.Common.IntervalRefresher
{
  public interface IIntervalRefresherFactory
  {
    /// <summary>
    /// The refresher is already running when returned.
    /// </summary>
    IIntervalRefresher CreateActivatedRefresher(int intervalMs, Action refresh);
  }
}
