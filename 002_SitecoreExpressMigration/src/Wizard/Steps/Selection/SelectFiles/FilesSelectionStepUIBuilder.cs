/*
 * Builds the file-selection step's view by wrapping the disabled flag, tree data source and
 * busy-scope manager in a view model and handing it to a new view.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FilesSelectionStepUIBuilder : IFileSelectionStepUIBuilder
  {
    public Control BuildView(bool isMigrationDisabled, ISelectionTreeDataSource treeDataSource, IBusyScopeManager busyScopeManager)
    {
      var viewModel = new SelectFilesViewModel(isMigrationDisabled, treeDataSource, busyScopeManager);

      return new SelectFilesView(viewModel);
    }
  }
}
