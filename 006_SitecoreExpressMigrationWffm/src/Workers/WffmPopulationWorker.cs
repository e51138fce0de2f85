/*
 * During population, decides per item operation whether to keep it and lets the volatile item
 * strategy mark module items. Core database operations are first checked for volatile dictionary
 * items, which are excluded; otherwise the core item may be marked. Master operations are marked
 * from the operation alone, and operations on any other database pass through as included with no
 * marking.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Plugin;
using Sitecore.ExpressMigration.Core.Population;
using Sitecore.ExpressMigration.Wffm.Strategy;

namespace Sitecore.ExpressMigration.Wffm.Workers
{
    /// <summary>
    /// Marks module items as volatile while items are populated, and leaves out the deletion of
    /// module dictionary entries that the source lacks.
    /// </summary>
    public class WffmPopulationWorker : PopulationModuleWorkerBase
    {
        private readonly IFormDataMigrationStrategy formDataMigrationStrategy;

        private readonly IVolatileItemStrategy volatileItemStrategy;

        public WffmPopulationWorker(IVolatileItemStrategy volatileItemStrategy, IFormDataMigrationStrategy formDataMigrationStrategy)
        {
            Assert.ArgumentNotNull(volatileItemStrategy, nameof(volatileItemStrategy));
            Assert.ArgumentNotNull(formDataMigrationStrategy, nameof(formDataMigrationStrategy));

            this.volatileItemStrategy = volatileItemStrategy;
            this.formDataMigrationStrategy = formDataMigrationStrategy;
        }

        /// <summary>
        /// A new population starts a new migration, so form data is copied again from the start.
        /// </summary>
        public override void OnBeforePopulation(IPopulationStatusTracker statusTracker)
        {
            formDataMigrationStrategy.ResetStatus();
        }

        /// <summary>
        /// Only the operation must be non-null; both item rows are passed to the strategy
        /// unchecked.
        /// </summary>
        public override OperationPopulationResult OnItemPopulating(ItemOperation operation, ItemRow comparisonItemRow, ItemRow sourceItemRow)
        {
            Assert.ArgumentNotNull(operation, nameof(operation));

            // The database name is matched against the core and master constants; no default
            // branch exists, so any other name falls through to Include.
            switch (operation.Database)
            {
                case Constants.CoreDatabaseName:
                    // An excluded dictionary item is never also marked, because the return skips
                    // the marking call below.
                    if (volatileItemStrategy.IsVolatileComparisonDictionaryItem(operation, comparisonItemRow))
                    {
                        return OperationPopulationResult.Exclude;
                    }

                    volatileItemStrategy.MarkCoreItemIfVolatile(operation, comparisonItemRow, sourceItemRow);
                    break;

                case Constants.MasterDatabaseName:
                    volatileItemStrategy.MarkMasterItemIfVolatile(operation);
                    break;
            }

            return OperationPopulationResult.Include;
        }
    }
}
