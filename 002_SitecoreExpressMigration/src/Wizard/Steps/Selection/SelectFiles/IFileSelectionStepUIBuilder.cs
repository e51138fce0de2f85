using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// Builds the file selection view; when isMigrationDisabled is true, no migration runs from it.
	/// </summary>
	public interface IFileSelectionStepUIBuilder
	{
		/// <summary>
		/// Builds the view for the tree data source.
		/// </summary>
		/// <param name="isMigrationDisabled">Represents a status of the migration process. Migration will be performed only if set to "false"</param>
		/// <param name="treeDataSource">The tree data source.</param>
		/// <param name="busyScopeManager">Manager to be used for indicating that application is in busy state.</param>
		Control BuildView(bool isMigrationDisabled, ISelectionTreeDataSource treeDataSource, IBusyScopeManager busyScopeManager);
	}
}
