using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Tree storage keyed by StorageKey, holding selection, protection and modification state for
	/// each node.
	/// </summary>
	public interface IOperationInfoStorage
	{
		/// <summary>
		/// Gets all storage keys.
		/// </summary>
		/// <returns></returns>
		IEnumerable<StorageKey> GetAllStorageKeys();

		/// <summary>
		/// Gets the child keys.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		IReadOnlyList<StorageKey> GetChildKeys(StorageKey key);

		/// <summary>
		/// Gets whether item has children.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		bool GetChildrenPresent(StorageKey key);

		/// <summary>
		/// Gets the is selected.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		bool GetIsSelected(StorageKey key);

		/// <summary>
		/// Gets the is selected original.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		bool GetIsSelectedOriginal(StorageKey key);

		/// <summary>
		/// Gets the is selection dirty.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		bool GetIsSelectionDirty(StorageKey key);

		/// <summary>
		/// Gets the is subtree selected.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		TriState GetIsSubtreeSelected(StorageKey key);

		/// <summary>
		/// Gets the modification.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		SelectionTreeNodeModification GetModification(StorageKey key);

		/// <summary>
		/// Gets the operation id.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		long GetOperationId(StorageKey key);

		/// <summary>
		/// Gets the operation result.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		OperationResult GetOperationResult(StorageKey key);

		/// <summary>
		/// Gets the parent key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		StorageKey GetParentKey(StorageKey key);

		/// <summary>
		/// Gets the state of the selection protection.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		SelectionProtectionState GetSelectionProtection(StorageKey key);

		/// <summary>
		/// Gets the subtree modified.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		bool GetSubtreeModified(StorageKey key);

		/// <summary>
		/// Gets the state of the subtree selection protection.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		SelectionProtectionState GetSubtreeSelectionProtection(StorageKey key);

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		string GetTitle(StorageKey key);

		/// <summary>
		/// Sets the is selected.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsSelected(StorageKey key, bool value);

		/// <summary>
		/// Sets the is subtree selected.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		void SetIsSubtreeSelected(StorageKey key, TriState value);

		/// <summary>
		/// Sets the subtree modified.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetSubtreeModified(StorageKey key, bool value);

		/// <summary>
		/// Sets the state of the subtree selection protection.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="protection">The protection.</param>
		void SetSubtreeSelectionProtection(StorageKey key, SelectionProtectionState protection);
	}
}
