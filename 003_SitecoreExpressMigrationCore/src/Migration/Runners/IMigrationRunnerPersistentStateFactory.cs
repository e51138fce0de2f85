/*
 * Creates the persistent state object for the runner with the given key.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunnerPersistentStateFactory
    {
        IMigrationRunnerPersistentState CreateRunnerPersistentState(string runnerKey);
    }
}
