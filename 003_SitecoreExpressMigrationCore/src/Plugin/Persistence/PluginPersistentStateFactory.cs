/*
 * Creates the two kinds of plugin persistent state. In-memory state edits a Migration object the
 * caller supplies and never saves it, while storage-based state writes each change back through
 * the IMigrationStorage given to the factory, which the parameterless constructor takes from
 * ServiceLocator.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

    public class PluginPersistentStateFactory : IPluginPersistentStateFactory
    {
        #region Fields

        private readonly IMigrationStorage migrationStorage;

        #endregion

        #region [Cnsr] PluginPersistentStateFactory(migrationStorage)

        public PluginPersistentStateFactory(IMigrationStorage migrationStorage)
        {
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

            this.migrationStorage = migrationStorage;
        }

        #endregion

        #region [Cnsr] PluginPersistentStateFactory()

        public PluginPersistentStateFactory()
            : this(ServiceLocator.MigrationStorage)
        {
        }

        #endregion

        #region [Cnsr] IPluginPersistentStateFactory implementation

        /// <summary>
        /// Suited to read-only uses such as listing enabled plugins or building reports, since
        /// setters on this state never reach storage.
        /// </summary>
        public IPluginPersistentStateEx CreateInMemory(string pluginKey, Migration migration)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));
            Assert.ArgumentNotNull(migration, nameof(migration));

            return new InMemoryPluginPersistentState(pluginKey, migration);
        }

        public IPluginPersistentStateEx CreateStorageBased(string pluginKey)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));

            // Fetches the current migration from storage at creation time; the state reads from
            // that object until its first save.
            return new StorageBasedPluginPersistentState(
                pluginKey, migrationStorage, migrationStorage.GetOrCreateMigration());
        }

        /// <summary>
        /// Reuses a migration the caller already fetched, letting states for many plugins share one
        /// fetch, as the plugin manager does when it creates workers.
        /// </summary>
        public IPluginPersistentStateEx CreateStorageBased(string pluginKey, Migration migration)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));
            Assert.ArgumentNotNull(migration, nameof(migration));

            return new StorageBasedPluginPersistentState(pluginKey, migrationStorage, migration);
        }

        #endregion
    }
}
