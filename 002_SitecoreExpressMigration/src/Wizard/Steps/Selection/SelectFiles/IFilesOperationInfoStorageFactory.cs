namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// Creates a new, empty file operation storage.
	/// </summary>
	public interface IFilesOperationInfoStorageFactory
	{
		/// <summary>
		/// Creates this instance.
		/// </summary>
		/// <returns></returns>
		IFilesOperationInfoStorage Create();
	}
}
