/*
 * Checks and marks volatile items per item operation: a test for comparison dictionary items,
 * marking for core items given comparison and source rows, and marking for master items.
 */
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface IVolatileItemStrategy
    {
        bool IsVolatileComparisonDictionaryItem(ItemOperation operation, ItemRow comparisonItemRow);
        void MarkCoreItemIfVolatile(ItemOperation operation, ItemRow comparisonItem, ItemRow sourceItem);
        void MarkMasterItemIfVolatile(ItemOperation operation);
    }
}
