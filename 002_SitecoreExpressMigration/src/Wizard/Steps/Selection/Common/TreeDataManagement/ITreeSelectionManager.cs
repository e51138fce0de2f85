namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Selects and unselects items and subtrees of the tree.
	/// </summary>
	public interface ITreeSelectionManager
	{
		/// <summary>
		/// Works out the initial subtree selection state below the root before the user edits
		/// anything.
		/// </summary>
		void ArrangeInitialSubtreeState( StorageKey rootKey );

		void SelectItem( StorageKey itemKey );

		void SelectSubtree( StorageKey rootKey );

		void UnselectItem( StorageKey itemKey );

		void UnselectSubtree( StorageKey rootKey );
	}
}
