/*
 * Metadata for a migration that cannot be turned off: CanBeDisabled is always false and the title
 * is a fixed dash. The key is read from the runner factory on each access rather than copied at
 * construction.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    /// <summary>
    /// Wraps "always enabled" migrations
    /// </summary>
    public class AlwaysEnabledMigrationMetadata : IMigrationMetadata
    {
        public bool CanBeDisabled => false;

        public string MigrationKey => MigrationRunnerFactory.MigrationKey;
        public IMigrationRunnerFactory MigrationRunnerFactory { get; }

        public string MigrationTitle => "-";

        public AlwaysEnabledMigrationMetadata(IMigrationRunnerFactory migrationRunnerFactory)
        {
            Assert.ArgumentNotNull(migrationRunnerFactory, nameof(migrationRunnerFactory));
            MigrationRunnerFactory = migrationRunnerFactory;
        }
    }
}
