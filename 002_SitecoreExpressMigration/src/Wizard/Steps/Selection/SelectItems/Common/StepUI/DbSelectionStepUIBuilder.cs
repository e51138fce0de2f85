/*
 * Builds the item-selection view for one database. It checks that the database name is non-empty
 * and that the data source and busy-scope manager are non-null, then wraps them in a view model
 * and a view.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI
{
  public class DbSelectionStepUIBuilder : IDatabaseSelectionStepUIBuilder
  {
    public Control BuildView(bool isMigrationDisabled, string databaseName, ISelectionTreeDataSource treeDataSource, IBusyScopeManager longOperationScopeManager)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));
      Assert.ArgumentNotNull(treeDataSource, nameof(treeDataSource));
      Assert.ArgumentNotNull(longOperationScopeManager, nameof(longOperationScopeManager));

      return new SelectDbItemsView(new SelectDbItemsViewModel(isMigrationDisabled, databaseName, treeDataSource, longOperationScopeManager));
    }
  }
}
