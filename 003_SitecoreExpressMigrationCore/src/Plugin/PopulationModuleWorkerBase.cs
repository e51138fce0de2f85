/*
 * Gives population workers do-nothing defaults for every hook, so a derived worker overrides only
 * the hooks it needs.
 */
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    public abstract class PopulationModuleWorkerBase : IPopulationModuleWorker
    {
        #region OnAfterPopulation()

        public virtual void OnAfterPopulation(IPopulationStatusTracker statusTracker)
        {
        }

        #endregion

        #region OnBeforePopulation()

        public virtual void OnBeforePopulation(IPopulationStatusTracker statusTracker)
        {
        }

        #endregion
        
        #region OnFilePopulating()

        /// <summary>
        /// Include is the neutral answer: the plugin manager keeps asking later workers and stops
        /// only on Exclude, so a worker that does not override this never causes a file to be left
        /// out.
        /// </summary>
        public virtual OperationPopulationResult OnFilePopulating(FileOperation operation)
        {
            return OperationPopulationResult.Include;
        }

        #endregion

        #region OnItemPopulating()

        public virtual OperationPopulationResult OnItemPopulating(ItemOperation operation, ItemRow comparisonItemRow, ItemRow sourceItemRow)
        {
            return OperationPopulationResult.Include;
        }

        #endregion
    }
}
