/*
 * Runs population, pulling the migration context from a source on demand and reporting progress to
 * a tracker.
 */
namespace Sitecore.ExpressMigration.Core.Population
{
    public interface IPopulationManager
    {
        void Clear();

        void Run(IPopulationMigrationContextSource migrationContextSource, IPopulationStatusTracker statusTracker);
    }

    public interface IPopulationMigrationContextSource
    {
        MigrationContext GetMigrationContext();
    }
}
