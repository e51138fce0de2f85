/*
 * Splits two sequences into items found only on the left, only on the right, and on both sides. It
 * does this in one pass over the left sequence, against a set built from the right sequence.
 */
using System.Collections.Generic;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public class UniqueCollectionIntersectionComparer : ICollectionIntersectionComparer
    {
        public CollectionIntersection<T> CompareCollections<T>(IEnumerable<T> left, IEnumerable<T> right)
        {
            return CompareCollections(left, right, null);
        }

        public CollectionIntersection<T> CompareCollections<T>(IEnumerable<T> left, IEnumerable<T> right,
            IEqualityComparer<T> equalityComparer)
        {
            Assert.ArgumentNotNull(left, nameof(left));
            Assert.ArgumentNotNull(right, nameof(right));

            // A null comparer means the element type's default equality is used.
            var set = equalityComparer != null ? right.ToSet(equalityComparer) : right.ToSet();

            var leftList = new List<T>();
            var intersectList = new List<T>();

            foreach (var item in left)
            {
                // Remove takes the matched item out of the set. After the loop, the set holds only
                // the right items that were never matched, and it is returned as RightOnly.
                if (set.Remove(item))
                {
                    // The instance taken from the left sequence is the one recorded, not the equal
                    // instance from the right sequence.
                    intersectList.Add(item);
                }
                else
                {
                    leftList.Add(item);
                }
            }

            return new CollectionIntersection<T>(leftList, set, intersectList);
        }
    }

    /// <summary>
    /// A read-only result holding the three partitions; none of them may be null.
    /// </summary>
    public class CollectionIntersection<T>
    {
        public IEnumerable<T> Intersect { get; private set; }

        public IEnumerable<T> LeftOnly { get; private set; }

        public IEnumerable<T> RightOnly { get; private set; }

        public CollectionIntersection(IEnumerable<T> leftOnly, IEnumerable<T> rightOnly, IEnumerable<T> intersect)
        {
            Assert.ArgumentNotNull(leftOnly, nameof(leftOnly));
            Assert.ArgumentNotNull(rightOnly, nameof(rightOnly));
            Assert.ArgumentNotNull(intersect, nameof(intersect));

            LeftOnly = leftOnly;
            RightOnly = rightOnly;
            Intersect = intersect;
        }
    }
}
