/*
 * Creates the reader for the source form database and the writer for the target one, both
 * configured from the migration context and the persisted plugin settings.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface IFormDataProviderFactory
    {
        ISourceFormDataProvider CreateSourceFormDataProvider(
            MigrationContext context,
            IPluginPersistentState persistentState);

        ITargetFormDataProvider CreateTargetFormDataProvider(
            MigrationContext context,
            IPluginPersistentState persistentState);
    }
}
