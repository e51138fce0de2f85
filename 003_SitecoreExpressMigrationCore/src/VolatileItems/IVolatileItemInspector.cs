using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.VolatileItems
{
    /// <summary>
    /// Finds items that change on their own and adjusts their operations so they are not migrated
    /// as ordinary changes.
    /// </summary>
    public interface IVolatileItemInspector
    {
        /// <summary>
        /// Given an item name and its potential parent id, find the item in the matching provider which has the same values
        /// </summary>
        /// <param name="name">item name</param>
        /// <param name="parentId">parent id</param>
        /// <param name="itemProvider">item's provider</param>
        /// <param name="matchingProvider">provider, which hopefully hosts our item</param>
        ID FindMatchingId(string name, ID parentId, IReadonlyItemDataProvider itemProvider, IReadonlyItemDataProvider matchingProvider);

        /// <summary>
        /// determine and if true changes the resolution state of operation to volatile
        /// </summary>
        /// <param name="operation">the operation to adjusted if matching the critria</param>
        void MarkAsVolatile(ItemOperation operation);

        /// <summary>
        /// fixes the modules folder sitecore update bug, which rename the modules folder to read only subfolder
        /// how it works:
        /// - move all items below module folder out into new folter called read only modules
        /// - remove old modules folder, which should leave behind only a subset of items related to migrated modules
        /// </summary>
        /// <param name="operation">the operation to analyze and adjust</param>
        /// <returns>returns true if the operation was identified as attempt to change the module folder, otherwise false</returns>
        bool MarkModulesFolderAsVolatile(ItemOperation operation);

        /// <summary>
        /// Pairs volatile operations found on the comparison side with the matching ones on the
        /// source side.
        /// </summary>
        List<VolatileOperationMatch> MatchComparisonAndSourceOperations(
            IReadOnlyCollection<ItemOperation> volatileItemOperations, IItemInfoProvider comparisonProvider,
            IItemInfoProvider sourceProvider);
    }
}
