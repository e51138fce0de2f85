using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common
{
	/// <summary>
	/// Builds item selection trees from item operations; the null source is used when there is
	/// nothing to select.
	/// </summary>
	public interface IDatabaseSelectionTreeDataSourceFactory
	{
		/// <summary>
		/// Creates the data source.
		/// </summary>
		/// <param name="itemOperations">The item operations.</param>
		/// <returns></returns>
		Task<IChangeTrackingTreeDataSource> CreateDataSourceAsync(IEnumerable<ItemOperation> itemOperations);

		/// <summary>
		/// Creates the null data source.
		/// </summary>
		/// <returns></returns>
		IChangeTrackingTreeDataSource CreateNullDataSource();
	}
}
