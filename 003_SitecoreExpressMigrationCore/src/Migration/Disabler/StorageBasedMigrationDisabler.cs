/*
 * Disabler backed by IMigrationStorage. Each IsDisabled or SetDisabled call loads the migration
 * through GetOrCreateMigration, and SetDisabled writes it back with SaveMigration, so no Migration
 * instance is kept between calls.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
    /// <summary>
    /// Storage based migration disabler. Persists changes to DB.
    /// </summary>
    public class StorageBasedMigrationDisabler : MigrationDisablerBase
    {
        public StorageBasedMigrationDisabler(IMigrationStorage migrationStorage)
        {
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
            MigrationStorage = migrationStorage;
        }

        protected override LocalStorage.Migrations.Migration GetMigration()
        {
            // Nothing is cached here; every check goes back to the storage.
            return MigrationStorage.GetOrCreateMigration();
        }

        protected override void SaveMigration(LocalStorage.Migrations.Migration migration)
        {
            MigrationStorage.SaveMigration(migration);
        }

        private IMigrationStorage MigrationStorage { get; }
    }
}
