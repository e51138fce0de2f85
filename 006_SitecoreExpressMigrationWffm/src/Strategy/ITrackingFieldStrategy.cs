/*
 * Corrects the form tracking field of an item record, given the item operation it belongs to.
 */
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface ITrackingFieldStrategy
    {
        void FixFormTrackingField(ItemOperation operation, ItemRecord item);
    }
}
