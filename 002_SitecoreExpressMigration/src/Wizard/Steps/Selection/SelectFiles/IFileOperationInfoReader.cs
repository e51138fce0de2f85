using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// File reader that can also tell whether an operation targets a directory.
	/// </summary>
	public interface IFileOperationInfoReader : IOperationInfoReader<LocFileKey, FileOperationInfo>
	{
		/// <summary>
		/// Gets the is directory.
		/// </summary>
		/// <param name="info">The operation info.</param>
		/// <returns></returns>
		bool GetIsDirectory( FileOperationInfo info );
	}
}
