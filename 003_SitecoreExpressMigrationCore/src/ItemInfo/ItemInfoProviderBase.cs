using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.ItemInfo
{
    /// <summary>
    /// Ancestor class for all classes that provide item info
    /// </summary>
    public abstract class ItemInfoProviderBase : IItemInfoProvider {
        /// <summary>
        /// Items whose parent is Guid.Empty sit at the root, so an ancestor walk stops there.
        /// </summary>
        private static readonly Guid RootParentId = Guid.Empty;

        public string DatabaseName { get; }

        protected IReadOnlyDictionary<Guid, Guid> ItemParentRelations => lazyItemParentRelations.Value;
        private readonly Lazy<Dictionary<Guid, Guid>> lazyItemParentRelations;

        /// <summary>
        /// Initializes an instance of the <see cref="ItemInfoProviderBase"/> and returns derived instance
        /// </summary>
        ///<param name="databaseName">The name of target database</param>
        protected ItemInfoProviderBase(string databaseName) {
            DatabaseName = databaseName;
            // Thread-safe lazy, so concurrent first callers trigger one database read of the
            // parent mapping and then share the result.
            lazyItemParentRelations = new Lazy<Dictionary<Guid, Guid>>(BuildItemParentDictionary, true);
        }

        /// <summary>
        /// Returns the list of all item ids
        /// </summary>
        /// <returns>the list of the item ids</returns>
        public virtual IEnumerable<ID> GetItemIds() {
            // Only items present in the parent mapping are listed; a new ID is created for each
            // key on every enumeration.
            return ItemParentRelations.Keys.Select(k => new ID(k));
        }

        /// <summary>
        /// Find out if item is a descendant
        /// </summary>
        /// <param name="targetItemId">target item</param>
        /// <param name="ancestorItemId">ancestor item</param>
        /// <returns>true if target item is descendant of ancestor item</returns>
        public virtual bool IsDescendantOf(ID targetItemId, ID ancestorItemId) {
            Assert.ArgumentNotNull(targetItemId,nameof(targetItemId));
            Assert.ArgumentNotNull(ancestorItemId,nameof(ancestorItemId));
            return IsDescendantOf(targetItemId.Guid, ancestorItemId.Guid);
        }

        /// <summary>
        /// Determines if an item exists
        /// </summary>
        /// <param name="itemId">the item id</param>
        /// <returns>true if item exists</returns>
        public virtual bool ItemExists(ID itemId) {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            return ItemParentRelations.ContainsKey(itemId.Guid);
        }

        /// <summary>
        /// Builds item parent dictionary to quickly determine parent without query to the database
        /// </summary>
        private Dictionary<Guid, Guid> BuildItemParentDictionary() {
            // Add throws on a duplicate item id, so the mapping must hold one row per item.
            var itemParentMapping = GetItemParentMapping();
            var result = new Dictionary<Guid, Guid>(itemParentMapping.Count);
            foreach (var parentMappingRecord in itemParentMapping) {
                result.Add(parentMappingRecord.Id, parentMappingRecord.ParentId);
            }
            return result;
        }

        /// <summary>
        /// Walks up one parent per call. An item is not its own descendant unless its parent is
        /// itself. Example: with C under B under A, checking C against A tests parent B, then B's
        /// parent A, and returns true. A parent cycle that never reaches the ancestor or the root
        /// recurses without end.
        /// </summary>
        private bool IsDescendantOf(Guid targetItemId, Guid ancestorItemId) {
            // Guid is a value type, so these checks never fail here.
            Assert.ArgumentNotNull(targetItemId, nameof(targetItemId));
            Assert.ArgumentNotNull(ancestorItemId, nameof(ancestorItemId));
            // An unknown target item is reported as not a descendant instead of throwing.
            if (!ItemParentRelations.TryGetValue(targetItemId, out var targetParentId)) {
                return false;
            }
            if (targetParentId == ancestorItemId) {
                return true;
            }
            if (targetParentId == RootParentId) {
                return false;
            }
            return IsDescendantOf(targetParentId, ancestorItemId);
        }
        public abstract List<ItemRow> GetChildItemRowsByName(ID parentId, string name);
        public abstract string GetItemHash(ID itemId);
        public abstract string GetItemHash(ItemRow itemRow);
        public abstract ItemRow GetItemRow(ID itemId);
        protected abstract IReadOnlyCollection<ItemParentMapping> GetItemParentMapping();
    }

}
