/*
 * Returns the one migration context given at construction on every call. The constructor rejects
 * null, so GetMigrationContext never returns null.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Population
{
    public class FixedPopulationMigrationContextSource : IPopulationMigrationContextSource
    {
        private readonly MigrationContext migrationContext;

        public FixedPopulationMigrationContextSource(MigrationContext migrationContext)
        {
            Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
            this.migrationContext = migrationContext;
        }

        public MigrationContext GetMigrationContext()
        {
            return this.migrationContext;
        }
    }
}
