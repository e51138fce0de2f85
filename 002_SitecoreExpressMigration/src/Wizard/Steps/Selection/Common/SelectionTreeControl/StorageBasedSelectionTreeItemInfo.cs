/*
 * Holds two unrelated types in two namespaces. A WPF ContentControl supplies its own automation
 * peer to UI automation clients. A tree item adapter answers every property by querying an
 * operation info storage with its one key on each access, caching nothing, so values always
 * reflect the storage's current state.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Common.Automation;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  public class SelectionTreeGridItemWrapperControl : ContentControl
  {
    /// <summary>
    /// WPF calls this when an automation client first needs a peer for the control.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new SelectionTreeGridItemWrapperAutomationPeer(this);
    }
  }
}
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
  public class StorageBasedSelectionTreeItemInfo : ISelectionTreeItemInfo
  {
    public StorageBasedSelectionTreeItemInfo([NotNull] IOperationInfoStorage storage, StorageKey entryKey)
    {
      Assert.ArgumentNotNull(storage, nameof(storage));
      // Construction fails for an invalid key, so every storage query below uses a key that passed
      // IsValid.
      Assert.ArgumentCondition(entryKey.IsValid, nameof(entryKey), "Entry key should be valid.");

      this.Storage = storage;

      this.EntryKey = entryKey;
    }

    public bool ContainsChildren => this.Storage.GetChildrenPresent(this.EntryKey);

    /// <summary>
    /// The data source casts items back to this type to recover this key for child lookups and
    /// selection commands.
    /// </summary>
    public StorageKey EntryKey { get; }

    public bool ItemSelected => this.Storage.GetIsSelected(this.EntryKey);

    public SelectionProtectionState ItemSelectionProtection => this.Storage.GetSelectionProtection(this.EntryKey);

    public SelectionTreeNodeModification ItemState => this.Storage.GetModification(this.EntryKey);

    public OperationResult OperationResult => this.Storage.GetOperationResult(this.EntryKey);

    /// <summary>
    /// Always null, so SelectionTreeItem displays "-" for these items.
    /// </summary>
    public string RelatedModuleName => null;

    public bool SubtreeModified => this.Storage.GetSubtreeModified(EntryKey);

    public TriState SubtreeSelected => this.Storage.GetIsSubtreeSelected(this.EntryKey);

    public SelectionProtectionState SubtreeSelectionProtection => this.Storage.GetSubtreeSelectionProtection(this.EntryKey);

    public string Title => this.Storage.GetTitle(this.EntryKey);

    private IOperationInfoStorage Storage { get; }
  }
}
