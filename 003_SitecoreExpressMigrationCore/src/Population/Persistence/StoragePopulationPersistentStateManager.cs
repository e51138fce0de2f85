/*
 * Adds persistence to the in-memory manager: each status change reads the current migration from
 * storage, writes the new state and message onto it, and saves it back. The flag properties then
 * read from that reloaded copy.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Population.Persistence
{
    public class StoragePopulationPersistentStateManager : InMemoryPopulationPersistentStateManager
    {
        private IMigrationStorage MigrationStorage { get; }

        public StoragePopulationPersistentStateManager(IMigrationStorage migrationStorage)
            : base(migrationStorage.GetOrCreateMigration())
        {
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

            this.MigrationStorage = migrationStorage;
        }

        protected override void UpdateStatus(PopulationState state, string lastError = null)
        {
            // Reloading first writes the status onto the latest stored migration, not onto the
            // copy read at construction. Later reads of the flags use this reloaded object.
            this.Migration = this.MigrationStorage.GetOrCreateMigration();
            base.UpdateStatus(state, lastError);
            // The save runs only after the base has set both State and LastError, so the two are
            // stored together.
            this.MigrationStorage.SaveMigration(this.Migration);
        }
    }
}
