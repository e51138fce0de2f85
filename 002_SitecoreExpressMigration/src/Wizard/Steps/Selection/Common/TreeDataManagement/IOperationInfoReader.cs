using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Reads tree metadata from one operation type; keys compared here order the siblings.
	/// </summary>
	public interface IOperationInfoReader<TKey, in TOperation>
	{
		/// <summary>
		/// Compares the keys: identical for sorting.
		/// </summary>
		/// <param name="key1">The key1.</param>
		/// <param name="key2">The key2.</param>
		/// <returns></returns>
		int CompareKeys( TKey key1, TKey key2 );

		/// <summary>
		/// Gets the is selected.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		bool GetIsSelected( TOperation operation );

		/// <summary>
		/// True when the operation's selection must be recalculated before it can be trusted.
		/// </summary>
		bool GetIsSelectionDirtyByDefault( TOperation operation );

		/// <summary>
		/// Gets the key.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		TKey GetKey( TOperation operation );

		/// <summary>
		/// Gets the operation id.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		long GetOperationId( TOperation operation );

		/// <summary>
		/// Gets the operation result.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		OperationResult GetOperationResult( TOperation operation );

		/// <summary>
		/// Gets the parent key.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		TKey GetParentKey( TOperation operation );

		/// <summary>
		/// Gets the state of the selection protection state.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		SelectionProtectionState GetSelectionProtectionState( TOperation operation );

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		string GetTitle( TOperation operation );

		/// <summary>
		/// Gets the tree node modification.
		/// </summary>
		/// <param name="operation">The operation.</param>
		/// <returns></returns>
		SelectionTreeNodeModification GetTreeModification( TOperation operation );
	}
}
