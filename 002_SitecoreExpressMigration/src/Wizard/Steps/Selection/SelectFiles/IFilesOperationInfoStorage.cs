using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// Storage of the file entries shown in the files selection tree.
	/// </summary>
	public interface IFilesOperationInfoStorage : IOperationInfoStorageEx<LocFileKey, FileOperationInfo>
	{
	}
}
