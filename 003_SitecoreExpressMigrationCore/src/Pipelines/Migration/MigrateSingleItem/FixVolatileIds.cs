/*
 * Gives volatile items and their children the id of the matching item that already exists in the
 * target. Process first remaps the item's own id when its operation is volatile. It then remaps
 * the parent id when the parent is one of the volatile items recorded in local storage. Matches
 * are found by name and parent through the volatile inspector. They are cached in static
 * dictionaries that every instance and thread shares for the life of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.VolatileItems;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    public class FixVolatileIds : IPipelineProcessor<MigrateSingleItemArgs>
    {
        /// <summary>
        /// Maps a source item guid to the guid of its matching target item. It is keyed by the guid
        /// alone, and only successful matches are stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, Guid> MatchingIds = new ConcurrentDictionary<Guid, Guid>();
        /// <summary>
        /// Per database name, holds the item ids of all volatile operations in local storage. Each
        /// set is filled once and only read afterwards.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<Guid>> VolatileIds = new ConcurrentDictionary<string, HashSet<Guid>>();
        private readonly IVolatileItemInspector volatileInspector;

        public FixVolatileIds(IVolatileItemInspector volatileInspector)
        {
            Assert.ArgumentNotNull(volatileInspector, nameof(volatileInspector));
            this.volatileInspector = volatileInspector;
        }

        public void Process(MigrateSingleItemArgs args)
        {
            Assert.ArgumentNotNull(args, nameof(args));

            // Arguments already handled by an earlier step are left as they are.
            if (args.IsProcessed)
            {
                return;
            }

            // Only new or modified items get an id rewrite; any other modification state returns
            // here.
            if (args.Operation.ModificationState != ModificationState.New &&
                args.Operation.ModificationState != ModificationState.Modified)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

            var instance = args.Item.ItemDefinition;

            if (args.Operation.IsVolatile)
            {
                // The item's name and source parent are used to look up its counterpart. When
                // nothing matches, the source id is kept.
                var matchingId = GetMatchingId(instance.ItemId, instance.Name, instance.ParentId, args);
                if (matchingId != null)
                {
                    instance.ItemId = matchingId;
                }
            }

            // This runs after the item id rewrite but still reads the unchanged source parent id,
            // so the parent row is fetched from the source provider.
            if (IsParentVolatile(args.Operation, args.ItemLocalStorage))
            {
                var parentItemRow = args.SourceItemDataProvider.GetItemRow(instance.ParentId);

                // The parent's counterpart is found the same way as the item's. The result goes
                // into the shared cache, so a parent resolved once is not queried again for each
                // child.
                var matchingId = GetMatchingId(parentItemRow.ItemId, parentItemRow.Name, parentItemRow.ParentId, args);
                if (matchingId != null)
                {
                    instance.ParentId = matchingId;
                }
            }
        }

        private ID GetMatchingId(ID itemId, string name, ID parentId, MigrateSingleItemArgs args)
        {
            // On a cache hit, a fresh ID is built from the cached guid without calling the
            // inspector.
            if (MatchingIds.TryGetValue(itemId.Guid, out var id))
            {
                return new ID(id);
            }

            var matchingId = volatileInspector.FindMatchingId(
                name,
                parentId,
                args.SourceItemDataProvider,
                args.TargetContentProvider);

            // Misses are not cached, so an unmatched item is queried again the next time it
            // occurs. TryAdd keeps the first value when two threads race.
            if (matchingId != null)
            {
                MatchingIds.TryAdd(itemId.Guid, matchingId.Guid);
            }

            return matchingId;
        }

        private bool IsParentVolatile(ItemOperation operation, IItemOperationsStorage itemOperationsStorage)
        {
            // Double-checked locking: the set for a database is built once under the lock. The
            // unlocked read is safe on the concurrent dictionary, and a published set is never modified.
            if (!VolatileIds.TryGetValue(operation.Database, out HashSet<Guid> volatileIdsSet))
            {
                lock (VolatileIds)
                {
                    if (!VolatileIds.TryGetValue(operation.Database, out volatileIdsSet))
                    {
                        // Loads every volatile operation of this database from storage in
                        // exclusive query mode and keeps only their item ids.
                        volatileIdsSet = new HashSet<Guid>(itemOperationsStorage
                            .GetVolatileOperationsLazy(operation.Database, QueryConcurrencyMode.Exclusive)
                            .Select(o => o.ItemId));

                        VolatileIds[operation.Database] = volatileIdsSet;
                    }
                }
            }

            // The parent counts as volatile only if its id is among those item ids.
            return volatileIdsSet.Contains(operation.ParentId);
        }
    }
}
