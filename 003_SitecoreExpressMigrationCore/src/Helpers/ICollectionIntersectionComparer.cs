/*
 * Compares two sequences and returns a CollectionIntersection describing them, using either
 * default equality or a supplied IEqualityComparer<T>.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public interface ICollectionIntersectionComparer
    {
        CollectionIntersection<T> CompareCollections<T>(IEnumerable<T> left, IEnumerable<T> right);

        CollectionIntersection<T> CompareCollections<T>(IEnumerable<T> left, IEnumerable<T> right, IEqualityComparer<T> comparer);
    }
}
