using System;

namespace Sitecore.ExpressMigration.Common.IntervalRefresher
{
  /// <summary>
  /// Calls its refresh action at a fixed interval until disposed.
  /// </summary>
  public interface IIntervalRefresher : IDisposable
  {
  }
}
