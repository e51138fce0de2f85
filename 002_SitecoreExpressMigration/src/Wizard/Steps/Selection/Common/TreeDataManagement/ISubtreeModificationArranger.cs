namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Recomputes the subtree-modified flags for the whole stored tree.
	/// </summary>
	public interface ISubtreeModificationArranger
	{
		/// <summary>
		/// Arranges the subtree modification.
		/// </summary>
		void ArrangeTree();
	}
}
