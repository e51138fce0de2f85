/*
 * Describes one migration: its key, its title, whether it can be disabled, and the factory that
 * creates its runner.
 */
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    public interface IMigrationMetadata
    {
        bool CanBeDisabled { get; }

        string MigrationKey { get; }

        IMigrationRunnerFactory MigrationRunnerFactory { get; }

        string MigrationTitle { get; }
    }
}
