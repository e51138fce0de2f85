/*
 * One shared, already completed task, built from a false result.
 */
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class TaskUtil
  {
    public static readonly Task CompletedTask = Task.FromResult(false);
  }
}
