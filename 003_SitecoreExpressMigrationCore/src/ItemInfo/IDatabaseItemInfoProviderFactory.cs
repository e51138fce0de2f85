/*
 * Creates an item info provider for a named database on top of an item data provider.
 */
using Sitecore.ExpressMigration.Core.Database;

namespace Sitecore.ExpressMigration.Core.ItemInfo
{
    public interface IDatabaseItemInfoProviderFactory
    {
        IItemInfoProvider CreateItemInfoProvider(string databaseName, IItemDataProvider itemDataProvider);
    }
}
