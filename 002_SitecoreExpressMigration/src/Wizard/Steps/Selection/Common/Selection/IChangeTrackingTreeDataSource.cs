/*
 * A selection tree data source that also returns the selection changes it tracked, as a sequence
 * of TreeSelectionChange values.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
	public interface IChangeTrackingTreeDataSource : ISelectionTreeDataSource
	{
		/// <summary>
		/// Gets the changed selections.
		/// </summary>
		/// <returns></returns>
		IEnumerable<TreeSelectionChange> GetChangedSelections();
	}
}
