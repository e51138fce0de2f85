/*
 * Contract for collecting entries one at a time and flushing any that are buffered.
 */
namespace Sitecore.ExpressMigration.Core.Collections
{
  public interface IEntityCollector<in T>
  {
    void Collect(T entry);
    void Flush();
  }
}
