using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
	/// <summary>
	/// Supplies tree nodes lazily and applies selection changes asynchronously, so the tree can
	/// load child levels on demand.
	/// </summary>
	public interface ISelectionTreeDataSource
	{
		/// <summary>
		/// Gets the child items of the specified item.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <returns></returns>
		Task<IEnumerable<ISelectionTreeItemInfo>> GetChildItemsAsync( ISelectionTreeItemInfo item );

		/// <summary>
		/// Gets the root items.
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<ISelectionTreeItemInfo>> GetRootItemsAsync();

		/// <summary>
		/// Selects the item itself.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		Task SelectSingleItemAsync( ISelectionTreeItemInfo item );

		/// <summary>
		/// Selects the subtree of the item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		Task SelectSubtreeAsync( ISelectionTreeItemInfo item );

		/// <summary>
		/// Unselects the item itself.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		Task UnselectSingleItemAsync( ISelectionTreeItemInfo item );

		/// <summary>
		/// Unselects the subtree of the item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		Task UnselectSubtreeAsync( ISelectionTreeItemInfo item );
	}
}
