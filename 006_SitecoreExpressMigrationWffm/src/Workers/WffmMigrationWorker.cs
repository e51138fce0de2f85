/*
 * Hooks the module's item fixes into the migration: as each item is about to be written, three
 * strategies are applied to it in a fixed order, and once the migration ends the form data
 * strategy copies all stored form data. The worker keeps no state beyond the four strategies
 * handed in, each of which the constructor requires.
 */
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Plugin;
using Sitecore.ExpressMigration.Wffm.Strategy;

namespace Sitecore.ExpressMigration.Wffm.Workers
{
    /// <summary>
    /// Fixes form items before they are written to the target and copies the submitted form data
    /// after the migration.
    /// </summary>
    public class WffmMigrationWorker : MigrationModuleWorkerBase
    {
        private readonly IFormDataMigrationStrategy formDataMigrationStrategy;

        private readonly IListFieldStrategy listFieldStrategy;

        private readonly ISaveActionsStrategy saveActionsStrategy;

        private readonly ITrackingFieldStrategy trackingFieldStrategy;

        public WffmMigrationWorker(
            ITrackingFieldStrategy trackingFieldStrategy,
            IListFieldStrategy listFieldStrategy,
            ISaveActionsStrategy saveActionsStrategy,
            IFormDataMigrationStrategy formDataMigrationStrategy)
        {
            Assert.ArgumentNotNull(trackingFieldStrategy, nameof(trackingFieldStrategy));
            Assert.ArgumentNotNull(listFieldStrategy, nameof(listFieldStrategy));
            Assert.ArgumentNotNull(saveActionsStrategy, nameof(saveActionsStrategy));
            Assert.ArgumentNotNull(formDataMigrationStrategy, nameof(formDataMigrationStrategy));

            this.trackingFieldStrategy = trackingFieldStrategy;
            this.listFieldStrategy = listFieldStrategy;
            this.saveActionsStrategy = saveActionsStrategy;
            this.formDataMigrationStrategy = formDataMigrationStrategy;
        }

        /// <summary>
        /// Runs once after the item migration ends, so form data is copied only after the form
        /// items have been written.
        /// </summary>
        public override void OnAfterMigration()
        {
            formDataMigrationStrategy.MigrateAllFormsData();
        }

        public override void OnItemMigrating(ItemOperation operation, ItemRecord item)
        {
            // These three steps run in this order on the same item record; only the tracking field
            // fix also receives the operation, and none of them can skip the item.
            trackingFieldStrategy.FixFormTrackingField(operation, item);
            listFieldStrategy.UpdateListItemsLocation(item);
            saveActionsStrategy.RemoveSaveToDatabaseAction(item);
        }
    }
}
