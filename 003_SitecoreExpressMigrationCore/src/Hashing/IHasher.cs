using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.Hashing
{
  /// <summary>
  /// Gives a content fingerprint of an item record.
  /// </summary>
  public interface IHasher
  {
    string CalculateItemHash(ItemRecord itemRecord);
  }
}
