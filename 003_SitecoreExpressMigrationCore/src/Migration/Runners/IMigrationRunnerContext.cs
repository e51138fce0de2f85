/*
 * Bundles a runner with the status object and persistent state that belong to it, all read-only.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunnerContext
    {
        IMigrationStatus MigrationStatus { get; }

        IMigrationRunnerPersistentState PersistentState { get; }

        IMigrationRunner Runner { get; }
    }
}
