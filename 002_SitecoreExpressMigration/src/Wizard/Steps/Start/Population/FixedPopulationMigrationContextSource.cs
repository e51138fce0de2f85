using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
    /// <summary>
    /// Represents a read-only instance of migration context containing the settings related to a particular migration.
    /// </summary>
    public class FixedPopulationMigrationContextSource : IPopulationMigrationContextSource
    {
        [NotNull]
        private readonly MigrationContext migrationContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedPopulationMigrationContextSource" /> class.
        /// </summary>
        /// <param name="migrationContext">The migration context.</param>
        public FixedPopulationMigrationContextSource([NotNull] MigrationContext migrationContext)
        {
            // A null context is rejected here, which lets GetMigrationContext return without a
            // null check.
            Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));

            this.migrationContext = migrationContext;
        }

        /// <inheritdoc />
        public MigrationContext GetMigrationContext()
        {
            // Every call returns the same instance passed to the constructor, so callers share one
            // context and any change made to it is seen by all of them.
            return this.migrationContext;
        }
    }
}
