/*
 * Pairs items that exist on only one side of a comparison by their path. GetVolatilePath climbs
 * from an item through one provider's parent rows until it reaches a parent that the other
 * provider also has, collecting names on the way. FindMatchingId walks those names back down under
 * that shared parent in the other provider. MatchComparisonAndSourceOperations pairs Deleted
 * operations with New ones whose climbed paths are equal. The remaining public methods just set
 * IsVolatile on operations.
 */
namespace Sitecore.ExpressMigration.Core.VolatileItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using Data.Items;
    using Database;
    using Diagnostics;
    using Extensions;
    using ItemInfo;
    using LocalStorage.Operations;

    public class VolatileItemInspector : IVolatileItemInspector
    {
        public ID FindMatchingId(string name, ID parentId, IReadonlyItemDataProvider itemProvider, IReadonlyItemDataProvider matchingProvider)
        {
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));
            Assert.ArgumentNotNull(itemProvider, nameof(itemProvider));
            Assert.ArgumentNotNull(matchingProvider, nameof(matchingProvider));

            // Parents are read from itemProvider, while existence is checked against
            // matchingProvider. A null result means no shared ancestor was found before reaching
            // ID.Empty.
            var volatilePath = GetVolatilePath(name, parentId, itemProvider.GetItemRow, matchingProvider.ItemExists);
            if (volatilePath == null)
            {
                return null;
            }

            var matchingIds = new List<ID>();
            FillMatchingIds(matchingProvider, volatilePath.NonVolatileParent, volatilePath.VolatileAncestorNames, matchingIds);

            // Only a unique hit is returned; no match, or several same-named candidates, gives
            // null.
            return matchingIds.Count != 1 ? null : matchingIds[0];
        }

        public void MarkAsVolatile(ItemOperation operation)
        {
            Assert.ArgumentNotNull(operation, nameof(operation));

            operation.IsVolatile = true;
        }

        public bool MarkModulesFolderAsVolatile(ItemOperation operation)
        {
            Assert.ArgumentNotNull(operation, nameof(operation));

            // The name test ignores case, and only New or Deleted operations are marked. Any other
            // state returns false and leaves the operation unchanged.
            if (operation.Name.EqualsOrdinalIgnoreCase("Modules"))
            {
                if (operation.ModificationState == ModificationState.Deleted || operation.ModificationState == ModificationState.New)
                {
                    MarkAsVolatile(operation);
                    return true;
                }
            }

            return false;
        }

        public List<VolatileOperationMatch> MatchComparisonAndSourceOperations(IReadOnlyCollection<ItemOperation> volatileItemOperations, IItemInfoProvider comparisonProvider, IItemInfoProvider sourceProvider)
        {
            Assert.ArgumentNotNull(volatileItemOperations, nameof(volatileItemOperations));
            Assert.ArgumentNotNull(comparisonProvider, nameof(comparisonProvider));
            Assert.ArgumentNotNull(sourceProvider, nameof(sourceProvider));

            // Deleted operations are climbed in the comparison provider and New ones in the source
            // provider. A pair forms only when both produce the same path key.
            var comparisonDeleteItems = volatileItemOperations.Where(o => o.ModificationState == ModificationState.Deleted).ToList();
            var sourceDeleteItems = volatileItemOperations.Where(o => o.ModificationState == ModificationState.New).ToList();
            
            var pathBasedComparisonOperations = GetPathBasedOperationDictionary(comparisonDeleteItems, comparisonProvider, sourceProvider);
            // The providers swap roles here: source items are climbed in sourceProvider and
            // checked for existence in comparisonProvider.
            var pathBasedSourceOperations = GetPathBasedOperationDictionary(sourceDeleteItems, sourceProvider, comparisonProvider);

            var operationsMatching = new List<VolatileOperationMatch>();

            // Each comparison path pairs with at most one source operation, because each
            // dictionary holds a single operation per path.
            foreach (var opKeyPair in pathBasedComparisonOperations)
            {
                ItemOperation sourceOperation;
                if (pathBasedSourceOperations.TryGetValue(opKeyPair.Key, out sourceOperation))
                {
                    operationsMatching.Add(new VolatileOperationMatch(opKeyPair.Value, sourceOperation));
                }
            }
            return operationsMatching;
        }

        /// <summary>
        /// Finds the matching item given a specific root item.
        /// </summary>
        /// <param name="matchingProvider">Item provider.</param>
        /// <param name="currentItemId">Current item to find the matching item for.</param>
        /// <param name="childNames">Input names where the order from the pair to the root - pair name comes first.</param>
        /// <param name="relatedIds">Receives the IDs of the matching items.</param>
        private void FillMatchingIds(IReadonlyItemDataProvider matchingProvider, ID currentItemId, List<string> childNames, List<ID> relatedIds)
        {
            Assert.ArgumentNotNull(matchingProvider, nameof(matchingProvider));
            Assert.ArgumentNotNull(currentItemId, nameof(currentItemId));
            Assert.ArgumentNotNull(childNames, nameof(childNames));
            Assert.ArgumentNotNull(relatedIds, nameof(relatedIds));

            // With no names left, the current item is a match. For example, names [Leaf, Mid]
            // under parent R first find R's children named Mid, then each of those children's
            // children named Leaf.
            if (childNames.Count == 0)
            {
                relatedIds.Add(currentItemId);
                return;
            }

            var itemName = childNames[childNames.Count - 1];

            var items = matchingProvider.GetChildItemRowsByName(currentItemId, itemName);

            // Recursively fill
            foreach (var item in items)
            {
                // Each recursion drops the last name in a new list, so sibling branches all see
                // the same remaining names.
                FillMatchingIds(matchingProvider, item.ItemId, childNames.GetRange(0, childNames.Count - 1), relatedIds);
            }
        }

        private Dictionary<string, ItemOperation> GetPathBasedOperationDictionary(List<ItemOperation> operations, IItemInfoProvider itemProvider, IItemInfoProvider matchingProvider)
        {
            var dictionary = new Dictionary<string, ItemOperation>();
            foreach (var operation in operations)
            {
                var volatilePath = GetVolatilePath(operation.Name, new ID(operation.ParentId), itemProvider.GetItemRow, matchingProvider.ItemExists);
                if (volatilePath != null)
                {
                    // The key joins the names from the item upward with backslashes and ends with
                    // the shared parent's ID text, like Leaf\Mid\ followed by that ID.
                    var path = string.Join("\\", volatilePath.VolatileAncestorNames) + "\\" + volatilePath.NonVolatileParent;

                    // Duplicate paths cancel out: the second operation with a key removes the
                    // first and is not added, so that path is not matched. A third operation with
                    // the same key would be added again.
                    if (!dictionary.Remove(path))
                    {
                        dictionary.Add(path, operation);
                    }
                }
            }
            return dictionary;
        }

        private VolatilePath GetVolatilePath(string name, ID parentId, Func<ID, ItemRow> getLeftItemRowFunc, Func<ID, bool> rightItemExistsFunc)
        {
            var volatilePath = new List<string> { name };

            // Reaching ID.Empty without finding a parent on the other side ends the climb with
            // null.
            while (parentId != ID.Empty)
            {
                if (rightItemExistsFunc(parentId))
                {
                    return new VolatilePath(parentId, volatilePath);
                }

                var parentItemRow = getLeftItemRowFunc(parentId);
                // Names are appended bottom-up, so the list starts with the item's own name and
                // ends with the topmost ancestor missing from the other side.
                volatilePath.Add(parentItemRow.Name);
                parentId = parentItemRow.ParentId;
            }

            return null;
        }

        /// <summary>
        /// Result of a climb: the nearest parent that exists on the other side, plus the names
        /// below it with the item's own name first.
        /// </summary>
        private class VolatilePath
        {
            public ID NonVolatileParent { get; }

            public List<string> VolatileAncestorNames { get; }

            public VolatilePath(ID nonVolatileParent, List<string> volatileAncestorNames)
            {
                Assert.ArgumentNotNull(nonVolatileParent, nameof(nonVolatileParent));
                Assert.ArgumentNotNull(volatileAncestorNames, nameof(volatileAncestorNames));

                NonVolatileParent = nonVolatileParent;
                VolatileAncestorNames = volatileAncestorNames;
            }
        }
    }
}
