/*
 * Exposes one plugin's persistent state held in a Migration object in memory. Reads and writes go
 * straight to that object's ModuleData entry for the plugin key, and saving does nothing, so
 * nothing here writes the changes to storage.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

    public class InMemoryPluginPersistentState : PluginPersistentStateBase
    {
        #region Fields

        private readonly Migration migration;

        #endregion
        
        #region [Cnsr] InMemoryPluginPersistentState()

        public InMemoryPluginPersistentState(string pluginKey, Migration migration)
            : base(pluginKey)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));
            Assert.ArgumentNotNull(migration, nameof(migration));

            this.migration = migration;
        }

        #endregion

        #region GetModuleData()

        protected override ModulePersistentMigrationData GetModuleData()
        {
            ModulePersistentMigrationData moduleData;

            // A plugin without an entry gets a fresh empty one inserted into the shared Migration,
            // so even a read adds an entry; later calls return that same object, which is why
            // edits made by the setters stick without a save.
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
            // No opeation since the state is not separately stored.
        }

        #endregion
    }
}
