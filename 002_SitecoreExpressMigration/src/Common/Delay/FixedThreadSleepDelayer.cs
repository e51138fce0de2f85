using System.Threading;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Common.Delay
{
  /// <summary>
  /// Waits a fixed time by putting the calling thread to sleep; the returned task is already
  /// completed.
  /// </summary>
  public class FixedThreadSleepDelayer : IDelayer
  {
    public FixedThreadSleepDelayer(int delayMs)
    {
      this.DelayMs = delayMs;
    }

    private int DelayMs { get; }

    public Task MakeDelayAsync()
    {
      Thread.Sleep(this.DelayMs);
      return TaskUtil.CompletedTask;
    }
  }
}
