/*
 * Builds population state managers over one migration storage. Create returns a manager that saves
 * each status change to storage. CreateInMemory wraps a given migration and only changes that
 * object.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;

namespace Sitecore.ExpressMigration.Core.Population.Persistence
{
    public class PopulationPersistentStateManagerFactory : IPopulationPersistentStateManagerFactory
    {
        private readonly IMigrationStorage migrationStorage;

        /// <summary>
        /// Takes the storage from ServiceLocator, for callers that do not inject one.
        /// </summary>
        public PopulationPersistentStateManagerFactory()
            : this(ServiceLocator.MigrationStorage)
        {
        }

        public PopulationPersistentStateManagerFactory(IMigrationStorage migrationStorage)
        {
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
            this.migrationStorage = migrationStorage;
        }

        public IPopulationPersistentStateManager Create()
        {
            // Each call builds a new manager, which reads the migration from storage while it is
            // being constructed.
            return new StoragePopulationPersistentStateManager(this.migrationStorage);
        }

        public IPopulationPersistentStateManager CreateInMemory(LocalStorage.Migrations.Migration migration)
        {
            // No storage is involved here, so status changes are lost unless the caller saves the
            // migration object itself.
            return new InMemoryPopulationPersistentStateManager(migration);
        }
    }
}
