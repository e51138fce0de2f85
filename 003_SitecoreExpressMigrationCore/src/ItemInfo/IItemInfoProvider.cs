/*
 * Provides item lookups for the database named by DatabaseName. It covers item rows, children by
 * name, existence checks, hashes by ID or by row, ancestry checks and enumeration of item IDs.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.ItemInfo
{
    public interface IItemInfoProvider
    {
        string DatabaseName { get; }

        List<ItemRow> GetChildItemRowsByName(ID parentId, string name);

        string GetItemHash(ID itemId);

        string GetItemHash(ItemRow itemRow);

        IEnumerable<ID> GetItemIds();

        ItemRow GetItemRow(ID itemId);

        bool IsDescendantOf(ID targetItemId, ID ancestorItemId);

        bool ItemExists(ID itemId);
    }
}
