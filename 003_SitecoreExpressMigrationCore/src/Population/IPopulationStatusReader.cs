/*
 * Population progress is a single processed counter. The reader reads it, and the tracker advances
 * it one step at a time.
 */
namespace Sitecore.ExpressMigration.Core.Population
{
    public interface IPopulationStatusReader
    {
        ulong Processed { get; }
    }

    public interface IPopulationStatusTracker : IPopulationStatusReader
    {
        void IncrementProcessedCount();
    }

    public interface IPopulationStatusTrackerFactory
    {
        IPopulationStatusTracker Create();
    }
}
