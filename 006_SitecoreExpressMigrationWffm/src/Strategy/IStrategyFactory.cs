/*
 * Creates the plugin's strategies. Only the form data strategy needs the persisted plugin state.
 * The tracking and volatile-item strategies need the migration context, and the list field and
 * save actions strategies take nothing.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface IStrategyFactory
    {
        IFormDataMigrationStrategy CreateFormDataMigrationStrategy(MigrationContext context, IPluginPersistentState persistentState);
        IListFieldStrategy CreateListFieldStrategy();
        ISaveActionsStrategy CreateSaveActionsStrategy();
        ITrackingFieldStrategy CreateTrackingFieldStrategy(MigrationContext context);
        IVolatileItemStrategy CreateVolatileItemStrategy(MigrationContext context);
    }
}
