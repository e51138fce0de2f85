/*
 * Builds a runner context from a runner together with its already created status and persistent
 * state. The factory takes no other inputs.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunnerContextFactory
    {
        IMigrationRunnerContext CreateMigrationRunnerContext(IMigrationRunner runner,
                                                             IMigrationStatus migrationStatus,
                                                             IMigrationRunnerPersistentState persistentState);
    }
}
