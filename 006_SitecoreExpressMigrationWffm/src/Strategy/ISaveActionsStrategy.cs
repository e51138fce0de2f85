/*
 * Removes the save-to-database action from one item record.
 */
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface ISaveActionsStrategy
    {
        void RemoveSaveToDatabaseAction(ItemRecord item);
    }
}
