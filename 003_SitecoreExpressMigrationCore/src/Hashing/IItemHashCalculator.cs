/*
 * Produces a string hash for an entire ItemRecord.
 */
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.Hashing
{
    public interface IItemHashCalculator
    {
        string GetHash(ItemRecord itemRecord);
    }
}
