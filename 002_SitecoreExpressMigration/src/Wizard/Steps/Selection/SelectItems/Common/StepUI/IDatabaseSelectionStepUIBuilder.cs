using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI
{
	/// <summary>
	/// Builds the selection view for one database's item tree.
	/// </summary>
	public interface IDatabaseSelectionStepUIBuilder
	{
		/// <summary>
		/// Builds the view for the tree data source.
		/// </summary>
		/// <param name="isMigrationDisabled">Represents a status of the migration process. Migration will be performed only if set to "false"</param>
		/// <param name="databaseName">Name of the database.</param>
		/// <param name="treeDataSource">The tree data source.</param>
		/// <param name="longOperationScopeManager">Manager to be used for indicating that application is in busy state.</param>
		Control BuildView(bool isMigrationDisabled, string databaseName, ISelectionTreeDataSource treeDataSource, IBusyScopeManager longOperationScopeManager);
	}
}
