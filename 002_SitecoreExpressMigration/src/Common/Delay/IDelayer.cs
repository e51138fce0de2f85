/*
 * Abstracts a pause that callers await; an implementation may block before returning the task.
 */
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Common.Delay
{
  public interface IDelayer
  {
    Task MakeDelayAsync();
  }
}
