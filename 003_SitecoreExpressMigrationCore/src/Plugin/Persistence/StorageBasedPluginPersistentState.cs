/*
 * Keeps one plugin's persistent state in the migration storage. Reads come from a cached Migration
 * object; every save fetches the current migration from storage, puts the plugin's record into it,
 * saves it and then caches that instance for later reads.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

    public class StorageBasedPluginPersistentState : PluginPersistentStateBase
    {
        #region Properties

        private readonly IMigrationStorage migrationStorage;

        #endregion

        #region Fields

        /// <summary>
        /// Volatile so that a reference replaced by SaveModuleData is seen by reads on other
        /// threads.
        /// </summary>
        private volatile Migration migration;

        #endregion
        
        #region [Cnsr] StorageBasedPluginPersistentState()

        public StorageBasedPluginPersistentState(string pluginKey, IMigrationStorage migrationStorage, Migration migration)
            : base(pluginKey)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
            Assert.ArgumentNotNull(migration, nameof(migration));

            this.migrationStorage = migrationStorage;
            this.migration = migration;
        }

        #endregion

        #region GetModuleData()

        protected override ModulePersistentMigrationData GetModuleData()
        {
            ModulePersistentMigrationData moduleData;

            // A missing entry is added only to the cached migration and is not saved by this call.
            if (!migration.ModuleData.TryGetValue(PluginKey, out moduleData))
            {
                migration.ModuleData[PluginKey] = moduleData = new ModulePersistentMigrationData();
            }

            return moduleData;
        }

        #endregion

        #region SaveModuleData()

        protected override void SaveModuleData(ModulePersistentMigrationData moduleData)
        {
            Assert.ArgumentNotNull(moduleData, nameof(moduleData));

            // Fetching again instead of saving the cached object writes this plugin's record over
            // what storage currently holds; for example, setting IsMigrationEnabled reads the
            // cached record, flips the flag, and this call stores that record into the latest
            // migration.
            Migration migration = migrationStorage.GetOrCreateMigration();
            migration.ModuleData[PluginKey] = moduleData;
            migrationStorage.SaveMigration(migration);

            // In case the description is the same it most likely will return 
            // the same object instance at the storage side.
            // However, if we change Migration descriptor fingerprint it will be true,
            // so let's be safe a little bit here.
            this.migration = migration;
        }

        #endregion
    }
}
