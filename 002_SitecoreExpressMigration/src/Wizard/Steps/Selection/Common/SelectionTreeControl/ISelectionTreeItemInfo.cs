using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
	/// <summary>
	/// Read-only snapshot of one tree node: its selection, protection, modification and result.
	/// </summary>
	public interface ISelectionTreeItemInfo
	{
		/// <summary>
		/// Gets the tree modification state of the item (modified/new/deleted).
		/// </summary>
		/// <value>
		/// The item state.
		/// </value>
		SelectionTreeNodeModification ItemState { get; }
		/// <summary>
		/// Gets a value indicating whether this item itself is selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if item is selected; otherwise, <c>false</c>.
		/// </value>
		bool ItemSelected { get; }
		/// <summary>
		/// Gets the item selection protection state (item itself).
		/// </summary>
		/// <value>
		/// The item selection protection.
		/// </value>
		SelectionProtectionState ItemSelectionProtection { get; }
		/// <summary>
		/// Gets a value indicating whether this items contains (or may contain) children items.
		/// </summary>
		/// <value>
		///   <c>true</c> if item containing children; otherwise, <c>false</c>.
		/// </value>
		bool ContainsChildren { get; }
		/// <summary>
		/// Gets the result of the operation performed.
		/// </summary>
		/// <value>
		/// The operation result.
		/// </value>
		OperationResult OperationResult { get; }
		/// <summary>
		/// Gets the name of the module that this item belongs to.
		/// </summary>
		/// <value>
		/// The name of the related module.
		/// </value>
		string RelatedModuleName { get; }
		/// <summary>
		/// Gets a value indicating whether subtree of this item was modified.
		/// </summary>
		/// <value>
		///   <c>true</c> if subtree modified; otherwise, <c>false</c>.
		/// </value>
		bool SubtreeModified { get; }

		/// <summary>
		/// Gets a value indicating whether the subtree is selected. There are only three valid states:
		/// True - subtree is selected (specs for item's children may different)
		/// False - subtree is not selected (specs for item's children may different)
		/// Null - subtree is partially selected
		/// </summary>
		/// <value>
		///   <c>true</c> if subtree is selected; <c>false</c> if subtree is not selected; <c>null</c> if subtree is partially selected.
		/// </value>
		TriState SubtreeSelected { get; }
		/// <summary>
		/// Gets the subtree selection protection state (child items).
		/// </summary>
		/// <value>
		/// The subtree selection protection.
		/// </value>
		SelectionProtectionState SubtreeSelectionProtection { get; }
		/// <summary>
		/// Gets the title of the item.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		string Title { get; }
	}
}
