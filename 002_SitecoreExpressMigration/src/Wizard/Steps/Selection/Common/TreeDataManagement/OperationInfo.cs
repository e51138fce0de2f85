/*
 * Holds the per-entry record of the selection tree. It keeps an operation id, caller-defined extra
 * data, and a title and explanations stored as references into a string pool. It also keeps index
 * and count fields for the parent and children, plus selection, modification and protection state.
 * The four boolean properties share one private flags field, and each reads and writes its own
 * bit. Because this is a struct, a changed copy takes effect only once it is written back to
 * wherever the record is stored.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
  public struct OperationInfo<TExtraInfo>
  {
    public long OperationId { get; set; }

    public TExtraInfo ExtraInfo { get; set; }

    public StringInternPoolReference TitleRef { get; set; }

    public bool IsSelected
    {
      get
      {
        return IsFlagSet(OperationInfoFlags.IsSelected);
      }

      set
      {
        UpdatedFlagValue(OperationInfoFlags.IsSelected, value);
      }
    }

    public bool IsSelectedOriginal
    {
      get
      {
        return IsFlagSet(OperationInfoFlags.IsSelectedOriginal);
      }

      set
      {
        UpdatedFlagValue(OperationInfoFlags.IsSelectedOriginal, value);
      }
    }

    public bool IsSelectionDirty
    {
      get
      {
        return IsFlagSet(OperationInfoFlags.IsSelectionDirty);
      }

      set
      {
        UpdatedFlagValue(OperationInfoFlags.IsSelectionDirty, value);
      }
    }

    public bool IsSubtreeModified
    {
      get
      {
        return IsFlagSet(OperationInfoFlags.IsSubtreeModified);
      }

      set
      {
        UpdatedFlagValue(OperationInfoFlags.IsSubtreeModified, value);
      }
    }

    public int ParentItemIndex { get; set; }

    public TriState IsSubtreeSelected { get; set; }

    public SelectionTreeNodeModification ItemModification { get; set; }

    public OperationResult OperationResult { get; set; }

    public int ChildrenCount { get; set; }

    public int ChildrenStartIndexInMap { get; set; }

    public SelectionProtection SelectionProtectionState { get; set; }

    public StringInternPoolReference SelectionProtectionExplanation { get; set; }

    public SelectionProtection SubtreeSelectionProtectionState { get; set; }

    public StringInternPoolReference SubtreeSelectionProtectionExplanation { get; set; }

    /// <summary>
    /// Sets or clears only the given bit and leaves the other flags as they were. For example,
    /// clearing IsSelected keeps IsSelectionDirty unchanged.
    /// </summary>
    private void UpdatedFlagValue(OperationInfoFlags flag, bool isSet)
    {
      if (isSet)
      {
        flags |= flag;
      }
      else
      {
        flags &= ~flag;
      }
    }

    /// <summary>
    /// True when any bit of the given mask is set in flags.
    /// </summary>
    private bool IsFlagSet(OperationInfoFlags flag)
    {
      return (flags & flag) != 0;
    }

    /// <summary>
    /// Starts with all bits clear, so a default instance reports every boolean property as false.
    /// </summary>
    private OperationInfoFlags flags;
  }
}
