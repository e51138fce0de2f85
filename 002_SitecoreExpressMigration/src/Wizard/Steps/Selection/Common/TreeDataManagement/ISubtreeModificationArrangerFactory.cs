namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Creates an arranger that works on the given storage.
	/// </summary>
	public interface ISubtreeModificationArrangerFactory
	{
		/// <summary>
		/// Creates the arranger.
		/// </summary>
		/// <param name="storage">The storage.</param>
		/// <returns></returns>
		ISubtreeModificationArranger CreateArranger( IOperationInfoStorage storage );
	}
}
