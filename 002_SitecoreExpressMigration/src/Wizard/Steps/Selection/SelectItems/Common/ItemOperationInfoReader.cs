/*
 * Maps an ItemOperation onto the generic fields the selection tree works with: the item id is the
 * key, the parent id is the parent key and the name is the title. Selection, default dirtiness,
 * protection and tree modification come from the operation's states through helpers of
 * OperationInfoReaderBase, so this class only chooses which fields feed them.
 */
using System;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common {
  public class ItemOperationInfoReader : OperationInfoReaderBase, IOperationInfoReader<Guid, ItemOperation> {
    /// <summary>
    /// The default constructor takes the localization service from ServiceLocator.
    /// </summary>
    public ItemOperationInfoReader() : this(ServiceLocator.LocalizationService) { }
    public ItemOperationInfoReader(ILocalizationService localizationService) : base(localizationService) { }

    /// <summary>
    /// Keys are ordered by Guid.CompareTo, so this order follows Guid comparison and not any order
    /// of the items.
    /// </summary>
    public int CompareKeys(Guid key1, Guid key2) {
      return key1.CompareTo(key2);
    }

    public bool GetIsSelected(ItemOperation operation) {
      return IsStateSelected(operation.State);
    }

    public bool GetIsSelectionDirtyByDefault(ItemOperation operation) {
      return IsStateDirty(operation.State);
    }

    public Guid GetKey(ItemOperation operation) {
      return operation.ItemId;
    }

    public long GetOperationId(ItemOperation operation) {
      return operation.Id;
    }

    public OperationResult GetOperationResult(ItemOperation operation) {
      return operation.Result;
    }

    public Guid GetParentKey(ItemOperation operation) {
      return operation.ParentId;
    }

    public SelectionProtectionState GetSelectionProtectionState(ItemOperation operation) {
      // Protection is resolved from three inputs together: the modification state, the operation
      // state and the ignore reason.
      return ResolveSelectionProtectionState(operation.ModificationState, operation.State, operation.IgnoreReason);
    }

    public string GetTitle(ItemOperation operation) {
      // A null name falls back to EmptyTitleValue, so every operation yields a non-null title.
      return operation.Name ?? EmptyTitleValue;
    }

    public SelectionTreeNodeModification GetTreeModification(ItemOperation operation) {
      return ResolveTreeModification(operation.ModificationState);
    }
  }
}
