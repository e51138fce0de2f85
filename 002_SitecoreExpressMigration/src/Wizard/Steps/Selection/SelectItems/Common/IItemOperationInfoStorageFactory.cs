namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common
{
	/// <summary>
	/// Creates a new item operation storage.
	/// </summary>
	public interface IItemOperationInfoStorageFactory
	{
		/// <summary>
		/// Creates the item operation info storage.
		/// </summary>
		/// <returns></returns>
		IItemOperationInfoStorage Create();
	}
}
