/*
 * View-model row wrapping one ISelectionTreeItemInfo plus its nesting level. Most properties read
 * straight through to the info on each access, but the item and subtree selection flags are cached
 * in fields. UpdateItemSelectionFlags copies fresh values into them, raising property change
 * notifications only when a value differs or the update is forced.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  public class SelectionTreeItem : PropertyChangedNotifier
  {
    private bool itemSelected;

    /// <summary>
    /// Cached subtree selection after ToNullableBool converts the info's TriState, so the tri-state
    /// value can bind as a nullable bool.
    /// </summary>
    private bool? subtreeSelected;

    public SelectionTreeItem(ISelectionTreeItemInfo itemInfo, int nestingLevel)
    {
      Assert.ArgumentNotNull(itemInfo, nameof(itemInfo));

      this.ItemInfo = itemInfo;

      // forceUpdate is false here, so a notification fires only when the value differs from the
      // field default: item selection false, subtree selection null.
      this.SetItemSelected(itemInfo.ItemSelected, false);

      this.SetSubtreeSelected(itemInfo.SubtreeSelected.ToNullableBool(), false);

      // "-" is shown when the info supplies no module name.
      this.RelatedModuleName = itemInfo.RelatedModuleName ?? "-";

      this.NestingLevel = nestingLevel;
    }

    public bool ContainsChildren => this.ItemInfo.ContainsChildren;

    /// <summary>
    /// Plain auto-property: setting it raises no change notification, and the driver neither reads
    /// nor writes it.
    /// </summary>
    public bool IsExpanded { get; set; }

    public ISelectionTreeItemInfo ItemInfo { get; }

    public OperationResult ItemMigrationStatus => this.ItemInfo.OperationResult;

    public string ItemName => ItemInfo.Title;

    public bool ItemSelected => this.itemSelected;

    public string ItemSelectionAvailabilityExplanation => this.ItemInfo.ItemSelectionProtection.Explanation;

    public bool ItemSelectionIsEnabled => this.ItemInfo.ItemSelectionProtection.IsReadWrite;

    public bool ItemSelectionIsHidden => this.ItemInfo.ItemSelectionProtection.IsNoAccess;

    public SelectionTreeNodeModification ItemState => this.ItemInfo.ItemState;

    public int NestingLevel { get; }

    public string RelatedModuleName { get; }

    public bool SubtreeModified => this.ItemInfo.SubtreeModified;

    public bool? SubtreeSelected => this.subtreeSelected;

    public string SubtreeSelectionAvailabilityExplanation => this.ItemInfo.SubtreeSelectionProtection.Explanation;

    public bool SubtreeSelectionIsEnabled => this.ItemInfo.SubtreeSelectionProtection.IsReadWrite;

    public bool SubtreeSelectionIsHidden => this.ItemInfo.SubtreeSelectionProtection.IsNoAccess;

    /// <summary>
    /// With forceUpdate true both notifications fire even when the cached values already match.
    /// </summary>
    public void UpdateItemSelectionFlags(bool forceUpdate = false)
    {
      this.SetItemSelected(this.ItemInfo.ItemSelected, forceUpdate);

      this.SetSubtreeSelected(this.ItemInfo.SubtreeSelected.ToNullableBool(), forceUpdate);
    }

    private void SetItemSelected(bool value, bool forceUpdate)
    {
      // Example: cached true, info true, not forced: returns without notifying; the same values
      // with forceUpdate notify anyway.
      if (value == this.itemSelected && !forceUpdate)
      {
        return;
      }

      this.itemSelected = value;

      this.OnPropertyChanged(nameof(this.ItemSelected));
    }

    private void SetSubtreeSelected(bool? value, bool forceUpdate)
    {
      // Nullable comparison treats null equal to null, so an unchanged indeterminate state is
      // skipped unless forced.
      if (value == this.subtreeSelected && !forceUpdate)
      {
        return;
      }

      this.subtreeSelected = value;

      this.OnPropertyChanged(nameof(this.SubtreeSelected));
    }
  }
}
