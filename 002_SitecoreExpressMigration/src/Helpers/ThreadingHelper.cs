/*
 * True when the current thread already has a Dispatcher, since FromThread returns null otherwise.
 */
using System.Threading;
using System.Windows.Threading;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class ThreadingHelper
  {
    public static bool IsCurrentThreadUIThread()
    {
      Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
      return dispatcher != null;
    }
  }
}
