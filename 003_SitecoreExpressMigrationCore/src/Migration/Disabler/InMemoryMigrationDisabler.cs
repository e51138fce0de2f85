/*
 * Disabler that works on a Migration instance held in memory. Reads and writes go to that same
 * object, and SaveMigration does nothing, so disabled flags change the object but are never
 * persisted.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
    /// <summary>
    /// Does not persist migration changes to storage
    /// Can be used for testing
    /// </summary>
    public class InMemoryMigrationDisabler : MigrationDisablerBase
    {
        public InMemoryMigrationDisabler(LocalStorage.Migrations.Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));
            this.migration = migration;
        }

        protected override LocalStorage.Migrations.Migration GetMigration()
        {
            return migration;
        }

        /// <summary>
        /// Empty, because changes are already on the held instance.
        /// </summary>
        protected override void SaveMigration(LocalStorage.Migrations.Migration migration)
        {
        }

        private readonly LocalStorage.Migrations.Migration migration;
    }
}
