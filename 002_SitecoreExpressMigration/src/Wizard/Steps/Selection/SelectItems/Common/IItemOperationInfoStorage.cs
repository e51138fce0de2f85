using System;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common
{
	/// <summary>
	/// Storage of the item entries shown in the items selection tree.
	/// </summary>
	public interface IItemOperationInfoStorage : IOperationInfoStorageEx<Guid, ItemOperation>
	{
	}
}
