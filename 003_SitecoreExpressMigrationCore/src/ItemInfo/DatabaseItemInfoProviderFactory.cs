/*
 * Creates a new DatabaseItemInfoProvider on each call for the given database name and item data
 * provider, and gives every provider the one hash calculator passed at construction. Both
 * arguments are checked first, so an empty name or a null provider throws.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Hashing;

namespace Sitecore.ExpressMigration.Core.ItemInfo
{
  public class DatabaseItemInfoProviderFactory : IDatabaseItemInfoProviderFactory
  {
    private readonly IItemHashCalculator hashCalculator;

    public DatabaseItemInfoProviderFactory(IItemHashCalculator hashCalculator)
    {
      Assert.ArgumentNotNull(hashCalculator, nameof(hashCalculator));

      this.hashCalculator = hashCalculator;
    }

    public IItemInfoProvider CreateItemInfoProvider(string databaseName, IItemDataProvider itemDataProvider)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));
      Assert.ArgumentNotNull(itemDataProvider, nameof(itemDataProvider));

      return new DatabaseItemInfoProvider(databaseName, itemDataProvider, this.hashCalculator);
    }
  }
}
