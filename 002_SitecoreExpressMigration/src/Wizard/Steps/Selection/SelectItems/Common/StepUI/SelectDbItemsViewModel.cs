/*
 * Holds the read-only values the database item-selection view binds to: the database name, the
 * disabled flag, the tree data source and the busy-scope manager.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI
{
  public class SelectDbItemsViewModel
  {
    public string DatabaseName { get; }

    public bool IsDisabled { get; }

    public IBusyScopeManager LongOperationScopeManager { get; }

    public ISelectionTreeDataSource TreeDataSource { get; }

    /// <summary>
    /// Rejects a null or empty name and null dependencies, so the bound properties are never null.
    /// </summary>
    public SelectDbItemsViewModel(bool isDisabled, string databaseName, ISelectionTreeDataSource treeDataSource, IBusyScopeManager longOperationScopeManager)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));
      Assert.ArgumentNotNull(treeDataSource, nameof(treeDataSource));
      Assert.ArgumentNotNull(longOperationScopeManager, nameof(longOperationScopeManager));

      this.IsDisabled = isDisabled;
      this.DatabaseName = databaseName;
      this.TreeDataSource = treeDataSource;
      this.LongOperationScopeManager = longOperationScopeManager;
    }
  }
}
