/*
 * Holds the values the file-selection view binds to: a disabled flag, the tree data source and the
 * busy-scope manager. The properties are read-only, and the constructor rejects null dependencies.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class SelectFilesViewModel
  {
    public IBusyScopeManager BusyScopeManager { get; }

    public bool IsDisabled { get; }

    public ISelectionTreeDataSource TreeDataSource { get; }

    public SelectFilesViewModel(bool isDisabled, ISelectionTreeDataSource treeDataSource, IBusyScopeManager busyScopeManager)
    {
      Assert.ArgumentNotNull(treeDataSource, nameof(treeDataSource));
      Assert.ArgumentNotNull(busyScopeManager, nameof(busyScopeManager));

      this.IsDisabled = isDisabled;
      this.TreeDataSource = treeDataSource;
      this.BusyScopeManager = busyScopeManager;
    }
  }
}
