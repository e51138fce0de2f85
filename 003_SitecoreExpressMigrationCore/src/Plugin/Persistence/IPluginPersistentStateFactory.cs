/*
 * Creates per-plugin state, either in memory for a given migration or backed by storage, with or
 * without a migration.
 */
namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    public interface IPluginPersistentStateFactory
    {
        IPluginPersistentStateEx CreateInMemory(string pluginKey, LocalStorage.Migrations.Migration migration);

        IPluginPersistentStateEx CreateStorageBased(string pluginKey);

        IPluginPersistentStateEx CreateStorageBased(string pluginKey, LocalStorage.Migrations.Migration migration);
    }
}
