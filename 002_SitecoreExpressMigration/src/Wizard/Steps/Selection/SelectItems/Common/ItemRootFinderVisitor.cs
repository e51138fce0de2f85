/*
 * Visits storage entries and records the StorageKey of the entry whose key equals RootItemId. If
 * no entry matches, RootItemKey stays StorageKey.Invalid.
 */
using System;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common {
  public class ItemRootFinderVisitor : IOperationInfoStorageEntriesVisitor<Guid> {
    public static readonly Guid RootItemId = Guid.Parse("{11111111-1111-1111-1111-111111111111}");

    public StorageKey RootItemKey { get; private set; } = StorageKey.Invalid;

    public void Visit(Guid entryKey, StorageKey storageKey) {
      if (entryKey != RootItemId) {
        return;
      }

      // A second match throws, so the root may appear at most once during a visit.
      if (RootItemKey.IsValid) {
        throw new InvalidOperationException($"Duplicated root item found. Already discovered key: {RootItemKey}, new key: {storageKey}");
      }

      RootItemKey = storageKey;
    }
  }
}
