/*
 * Receives an entry key together with its matching StorageKey, one call per visited entry.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	public interface IOperationInfoStorageEntriesVisitor<in TKey>
	{
		void Visit(TKey entryKey, StorageKey storageKey);
	}
}
