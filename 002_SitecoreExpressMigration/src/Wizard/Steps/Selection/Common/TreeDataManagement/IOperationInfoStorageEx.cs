/*
 * Operation info storage that is initialized from a sequence of operations, with a visitor that
 * receives each entry key and its storage key.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	public interface IOperationInfoStorageEx<out TKey, in TOperation> : IOperationInfoStorage
	{
		void Initialize( IEnumerable<TOperation> operations, IOperationInfoStorageEntriesVisitor<TKey> entriesVisitor );
	}
}
