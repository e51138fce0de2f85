using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Hashing;

namespace Sitecore.ExpressMigration.Core.ItemInfo {
    /// <summary>
    /// Item info provider that directly queries database to extract information
    /// </summary>
    public class DatabaseItemInfoProvider : ItemInfoProviderBase {

        protected readonly IReadonlyItemDataProvider ItemDataProvider;
        protected IItemHashCalculator ItemHashCalculator { get; }

        /// <summary>
        /// Initializes an instance of the <see cref="DatabaseItemInfoProvider"/> and returns derived instance
        /// </summary>
        ///<param name="databaseName">The name of target database</param>
        ///<param name="itemDataProvider">underlying database item dto provider implementation</param>
        public DatabaseItemInfoProvider(string databaseName, IReadonlyItemDataProvider itemDataProvider, IItemHashCalculator itemHashCalculator) 
            : base (databaseName) {
            // This check runs after the base constructor has already stored the name, so an empty
            // name fails only after the base setup.
            Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));
            Assert.ArgumentNotNull(itemDataProvider, nameof(itemDataProvider));
            Assert.ArgumentNotNull(itemHashCalculator, nameof(itemHashCalculator));
            ItemDataProvider = itemDataProvider;
            ItemHashCalculator = itemHashCalculator;
        }

        /// <summary>
        /// Retrieves child item rows
        /// </summary>
        /// <param name="parentId">Parent item id</param>
        /// <param name="name">Name of child item</param>
        /// <returns>Child item rows</returns>
        public override List<ItemRow> GetChildItemRowsByName(ID parentId, string name) {
            Assert.ArgumentNotNull(parentId, nameof(parentId));
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));
            return ItemDataProvider.GetChildItemRowsByName(parentId, name);
        }

        /// <summary>
        /// Returns unique item hash
        /// </summary>
        /// <param name="itemId">Item id</param>
        /// <returns>Item hash</returns>
        public override string GetItemHash(ID itemId) {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            // The row is passed on as returned by the data provider; a missing item reaches the
            // row overload's null check, which then throws.
            var itemRow = ItemDataProvider.GetItemRow(itemId);
            return GetItemHash(itemRow);
        }

        /// <summary>
        /// Returns unique item hash
        /// </summary>
        /// <param name="itemRow">Item row</param>
        /// <returns>Item hash</returns>
        public override string GetItemHash(ItemRow itemRow) {
            Assert.ArgumentNotNull(itemRow, nameof(itemRow));
            var item = ItemDataProvider.GetItemRecord(itemRow);
            return ItemHashCalculator.GetHash(item);
        }

        public override ItemRow GetItemRow(ID itemId) {
            Assert.ArgumentNotNull(itemId,nameof(itemId));
            return ItemDataProvider.GetItemRow(itemId);
        }

        /// <summary>
        /// Feeds the base class's one-time parent dictionary; called at most once per instance
        /// through the lazy value.
        /// </summary>
        protected override IReadOnlyCollection<ItemParentMapping> GetItemParentMapping() {
            return ItemDataProvider.GetItemParentMapping();
        }
    }
}
