/*
 * Creates ItemOperationInfoStorage instances that all share the one operation reader held since
 * construction; each Create call returns a new storage.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common
{
  public class ItemOperationInfoStorageFactory : IItemOperationInfoStorageFactory
  {
    private IOperationInfoReader<Guid, ItemOperation> OperationInfoReader { get; }

    /// <summary>
    /// Defaults to a new ItemOperationInfoReader.
    /// </summary>
    public ItemOperationInfoStorageFactory() : this(new ItemOperationInfoReader()) { }

    public ItemOperationInfoStorageFactory(IOperationInfoReader<Guid, ItemOperation> operationInfoReader)
    {
      Assert.ArgumentNotNull(operationInfoReader, nameof(operationInfoReader));

      OperationInfoReader = operationInfoReader;
    }

    public IItemOperationInfoStorage Create()
    {
      return new ItemOperationInfoStorage(OperationInfoReader);
    }
  }
}
