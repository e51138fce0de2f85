/*
 * Keeps selection state consistent across a tree held in IOperationInfoStorage. Each entry has its
 * own selected flag, plus a tri-state subtree selection and a subtree protection that are derived
 * from its children. ArrangeInitialSubtreeState computes these bottom-up for the whole tree. The
 * select and unselect methods change items, skipping any whose protection is not read-write. They
 * then recompute the subtree state of the affected ancestors, stopping as soon as one ancestor's
 * state is unchanged.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
  using System.Collections.Generic;

  public class TreeSelectionManager : ITreeSelectionManager
  {
    private IOperationInfoStorage Storage { get; }

    public TreeSelectionManager(IOperationInfoStorage storage)
    {
      Assert.ArgumentNotNull(storage, "storage");

      Storage = storage;
    }

    public void ArrangeInitialSubtreeState(StorageKey rootKey)
    {
      DoArrangeInitialSubtreeStateRecursively(rootKey);
    }

    /// <summary>
    /// Only the item's own flag changes, so the upward walk starts at its parent. A protected item
    /// leaves storage untouched.
    /// </summary>
    public void SelectItem(StorageKey itemKey)
    {
      // setup isSelected state
      if (!Storage.GetSelectionProtection(itemKey).IsReadWrite)
      {
        return;
      }

      Storage.SetIsSelected(itemKey, true);

      // update parents subtree selection
      UpdateHierarchySelection(itemKey, false);
    }

    /// <summary>
    /// Sets the descendants of rootKey but not rootKey's own selected flag. It then recomputes from
    /// rootKey itself upward, because rootKey's subtree state has changed.
    /// </summary>
    public void SelectSubtree(StorageKey rootKey)
    {
      if (!Storage.GetSubtreeSelectionProtection(rootKey).IsReadWrite)
      {
        return;
      }

      IReadOnlyList<StorageKey> childKeys = Storage.GetChildKeys(rootKey);
      DoSubtreeSelectionRecursively(childKeys, true);

      UpdateHierarchySelection(rootKey, true);
    }

    public void UnselectItem(StorageKey itemKey)
    {
      // setup isSelected state
      if (!Storage.GetSelectionProtection(itemKey).IsReadWrite)
      {
        return;
      }

      Storage.SetIsSelected(itemKey, false);

      // update parents subtree selection
      UpdateHierarchySelection(itemKey, false);
    }

    public void UnselectSubtree(StorageKey rootKey)
    {
      IReadOnlyList<StorageKey> childKeys = Storage.GetChildKeys(rootKey);
      DoSubtreeSelectionRecursively(childKeys, false);

      UpdateHierarchySelection(rootKey, true);
    }

    /// <summary>
    /// Runs post-order, so children are finished before their parent reads their subtree states.
    /// Recursion depth equals tree depth. A leaf gets False and NoAccess.
    /// </summary>
    private void DoArrangeInitialSubtreeStateRecursively(StorageKey itemKey)
    {
      IReadOnlyList<StorageKey> childKeys = Storage.GetChildKeys(itemKey);
      foreach (StorageKey childKey in childKeys)
      {
        DoArrangeInitialSubtreeStateRecursively(childKey);
      }

      TriState subtreeSelection = ResolveNewSubtreeSelection(childKeys);

      SelectionProtectionState subtreeSelectionProtection =
          ResolveNewSubtreeSelectionProtection(childKeys);

      Storage.SetIsSubtreeSelected(itemKey, subtreeSelection);
      Storage.SetSubtreeSelectionProtection(itemKey, subtreeSelectionProtection);
    }

    /// <summary>
    /// Sets each child's own flag when its item protection allows, and goes into its descendants
    /// only when its subtree protection allows. The child's subtree state is recomputed after its
    /// descendants are set, so it reflects their new values.
    /// </summary>
    private void DoSubtreeSelectionRecursively(
        IReadOnlyList<StorageKey> childKeys,
        bool isSelected)
    {
      foreach (StorageKey childKey in childKeys)
      {
        // setup isSelected state
        if (Storage.GetSelectionProtection(childKey).IsReadWrite)
        {
          Storage.SetIsSelected(childKey, isSelected);
        }

        // setup subtree selection state
        if (Storage.GetSubtreeSelectionProtection(childKey).IsReadWrite)
        {
          IReadOnlyList<StorageKey> grandChildKeys = Storage.GetChildKeys(childKey);
          if (grandChildKeys.Count > 0)
          {
            // setup child subtree state recursively
            DoSubtreeSelectionRecursively(grandChildKeys, isSelected);
          }

          // update child subtree state
          Storage.SetIsSubtreeSelected(childKey, ResolveNewSubtreeSelection(grandChildKeys));
        }
      }
    }

    /// <summary>
    /// For each child, combines its subtree state (only when it has children present) and its own
    /// selected flag (unless it is NoAccess) into one value. If every counted value is equal, that
    /// value is returned; any difference gives Indetermined. Example: a selected child A with no
    /// children and an unselected child B give True, then False, so the result is Indetermined. A
    /// child whose flag is True but whose subtree is False also gives Indetermined. No children, or
    /// nothing counted, gives False.
    /// </summary>
    private TriState ResolveNewSubtreeSelection(IReadOnlyList<StorageKey> childKeys)
    {
      if (childKeys.Count == 0)
      {
        return TriState.False;
      }

      // NOTE: intentionally not initializing with default value
      TriState? subtreeSelection = default(TriState?);

      // analize child items for selection
      foreach (StorageKey childKey in childKeys)
      {
        // check child subtree state
        if (Storage.GetChildrenPresent(childKey))
        {
          TriState childSubtreeSelection = Storage.GetIsSubtreeSelected(childKey);
          if (!subtreeSelection.HasValue)
          {
            // ensure default value on the first pass
            subtreeSelection = childSubtreeSelection;
          }
          else if (subtreeSelection != childSubtreeSelection)
          {
            // mixed selection found. set to mixed and don't analyze more
            subtreeSelection = TriState.Indetermined;
            break;
          }
        }

        // check item state
        SelectionProtectionState itemProtection = Storage.GetSelectionProtection(childKey);
        if (!itemProtection.IsNoAccess)
        {
          // protected items should not participate in selection analysis
          bool isItemSelected = Storage.GetIsSelected(childKey);
          TriState itemSelection = isItemSelected ? TriState.True : TriState.False;
          if (!subtreeSelection.HasValue)
          {
            // ensure default value
            subtreeSelection = itemSelection;
          }
          else if (subtreeSelection != itemSelection)
          {
            // mixed selection found. set to mixed and don't analyze more
            subtreeSelection = TriState.Indetermined;
            break;
          }
        }
      }

      if (!subtreeSelection.HasValue)
      {
        // this means that all items are in NoAccess mode
        return TriState.False;
      }

      return subtreeSelection.Value;
    }

    /// <summary>
    /// Returns NoAccess when there are no children. It returns ReadWrite as soon as any child is
    /// read-write, either as an item or as a subtree, and stops looking at that point. Otherwise it
    /// returns Readonly.
    /// </summary>
    private SelectionProtectionState ResolveNewSubtreeSelectionProtection(
        IReadOnlyList<StorageKey> childKeys)
    {
      if (childKeys.Count == 0)
      {
        return SelectionProtectionState.NoAccess;
      }

      bool hasReadWriteOrReadonlyElements = false;
      foreach (StorageKey key in childKeys)
      {
        SelectionProtectionState selectionProtection = Storage.GetSelectionProtection(key);
        if (selectionProtection.IsReadWrite)
        {
          hasReadWriteOrReadonlyElements = true;
          break;
        }

        SelectionProtectionState subtreeProtection = Storage.GetSubtreeSelectionProtection(key);
        if (subtreeProtection.IsReadWrite)
        {
          hasReadWriteOrReadonlyElements = true;
          break;
        }
      }

      if (!hasReadWriteOrReadonlyElements)
      {
        return SelectionProtectionState.Readonly;
      }

      return SelectionProtectionState.ReadWrite;
    }

    /// <summary>
    /// Walks upward, recomputing each ancestor's subtree state from its children. It stops at the
    /// first ancestor whose state is unchanged, since nothing above that ancestor can change as a
    /// result. With updateSelf set, the walk starts at currentKey itself, which the subtree
    /// operations need.
    /// </summary>
    private void UpdateHierarchySelection(StorageKey currentKey, bool updateSelf)
    {
      StorageKey parentKey = updateSelf ? currentKey : Storage.GetParentKey(currentKey);

      while (parentKey.IsValid)
      {
        TriState prevState = Storage.GetIsSubtreeSelected(parentKey);
        TriState newSubtreeState = ResolveNewSubtreeSelection(Storage.GetChildKeys(parentKey));
        if (prevState == newSubtreeState)
        {
          break;
        }

        Storage.SetIsSubtreeSelected(parentKey, newSubtreeState);

        parentKey = Storage.GetParentKey(parentKey);
      }
    }
  }
}
