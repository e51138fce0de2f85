/*
 * Holds item operations in memory through InMemoryOperationInfoStorageBase, keyed by item Guid.
 * Each entry keeps its item id in ExtraInfo so that a StorageKey can be mapped back to its item.
 * Entries are sorted by their interned title.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common {
  public class ItemOperationInfoStorage : InMemoryOperationInfoStorageBase<Guid, ItemOperation, Guid>, IItemOperationInfoStorage {
    /// <summary>
    /// Without an explicit pool, each storage creates its own CharArrayBasedStringInternPool.
    /// </summary>
    public ItemOperationInfoStorage(IOperationInfoReader<Guid, ItemOperation> operationInfoReader) : this(operationInfoReader, new CharArrayBasedStringInternPool(5000000)) {
    }

    public ItemOperationInfoStorage(IOperationInfoReader<Guid, ItemOperation> operationInfoReader, IStringInternPool internPool)
      : base(operationInfoReader, internPool) {
    }

    public override Guid GetKeyByStorageKey(StorageKey key) {
      // Returns the id that InitializeOperationInfo stored; the key's EntryIndex must lie within
      // AllEntries.
      return AllEntries[key.EntryIndex].ExtraInfo;
    }

    protected override string GetSortingKey(int entryIndex, OperationInfo<Guid>[] allEntries) {
      string result = StringsInternPool.Get(allEntries[entryIndex].TitleRef);
      // Fails here rather than sorting on a null title.
      Assert.IsNotNull(result, "Title is not expected to be null.");

      return result;
    }

    protected override void InitializeOperationInfo(ref OperationInfo<Guid> operationInfo, ItemOperation operation) {
      // Base initialization runs first, and then the item id is added as extra info.
      base.InitializeOperationInfo(ref operationInfo, operation);

      operationInfo.ExtraInfo = this.OperationInfoReader.GetKey(operation);
    }
  }
}
