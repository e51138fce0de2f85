/*
 * Delegate form of the storage entries visitor: it receives an entry key and its StorageKey.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	public delegate void OperationInfoReceiver<in TKey>(TKey entryKey, StorageKey storageKey);
}
