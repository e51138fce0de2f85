/*
 * Updates the list items location in one item record.
 */
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface IListFieldStrategy
    {
        void UpdateListItemsLocation(ItemRecord item);
    }
}
