using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// Adds operations for missing parent directories, so each file operation has a directory chain
	/// above it.
	/// </summary>
	public interface IDirectoryOperationsResolver
	{
		/// <summary>
		/// Returns file operation with non-existing parent directories operations.
		/// </summary>
		/// <param name="fileOperations">The file operations.</param>
		/// <param name="locationInfo">The location info.</param>
		/// <returns></returns>
		IEnumerable<FileOperationInfo> GetFileAndDirectoryOperations(IEnumerable<FileOperation> fileOperations, LocationInfo locationInfo);
	}
}
