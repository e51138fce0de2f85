/*
 * Settable record of one item operation in a named database, holding the item and parent Guids,
 * the name and a volatility flag. Id is the storage row key, which ItemOperationsStorage.Insert
 * leaves for SQLite to assign.
 */
using System;
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Operations
{
  public class ItemOperation : IOperation
  {
    public string Database { get; set; }

    public long Id { get; set; }

    public string IgnoreReason { get; set; }

    public bool IsVolatile { get; set; }

    public Guid ItemId { get; set; }

    public ModificationState ModificationState { get; set; }

    public string Name { get; set; }

    public Guid ParentId { get; set; }

    public OperationResult Result { get; set; }

    public OperationState State { get; set; }
  }
}
