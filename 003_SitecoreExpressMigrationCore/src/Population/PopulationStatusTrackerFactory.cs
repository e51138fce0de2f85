/*
 * Each call returns a new tracker whose count starts at zero.
 */
namespace Sitecore.ExpressMigration.Core.Population
{
    public class PopulationStatusTrackerFactory : IPopulationStatusTrackerFactory
    {
        public IPopulationStatusTracker Create()
        {
            return new PopulationStatusTracker();
        }
    }
}
