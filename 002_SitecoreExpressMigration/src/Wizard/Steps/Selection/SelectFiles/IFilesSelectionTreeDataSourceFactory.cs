using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
	/// <summary>
	/// The null source stands in for a data source when there are no file operations to show.
	/// </summary>
	public interface IFilesSelectionTreeDataSourceFactory
	{
		/// <summary>
		/// Creates the null source.
		/// </summary>
		/// <returns></returns>
		IChangeTrackingTreeDataSource CreateNullSource();

		/// <summary>
		/// Creates the source.
		/// </summary>
		/// <param name="fileOperations">The file operations.</param>
		/// <param name="locationInfo">The location info.</param>
		/// <returns></returns>
		Task<IChangeTrackingTreeDataSource> CreateSourceAsync(IEnumerable<FileOperationInfo> fileOperations, LocationInfo locationInfo);
	}
}
