/*
 * Stores item operations in the SQLite Items table through the query runner, with queries filtered
 * by database name and optionally by state, parent or volatility. The base constructor creates the
 * table and index before any method here runs, and the base class supplies paging, deletes and
 * state updates. Lazy reads pass a QueryConcurrencyMode to QueryLazyImpl, which either streams one
 * query or pages by Id; GetOperations and the counts run eagerly. Batch writes go through
 * ExecuteInSingleTransaction with one parameter object per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
  public class ItemOperationsStorage : SqliteOperationStorageBase<ItemOperation>, IItemOperationsStorage
  {
    private const string PreparationQuery = @"CREATE TABLE IF NOT EXISTS 'Items' (
	        'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
	        'Database'	TEXT NOT NULL COLLATE NOCASE,
	        'ItemId'	TEXT NOT NULL,
	        'ParentId'	TEXT NOT NULL,
	        'Name'	TEXT NOT NULL,
	        'ModificationState'	INTEGER NOT NULL,
	        'State'	INTEGER NOT NULL,
	        'IgnoreReason'	TEXT,
	        'Result'	INTEGER NOT NULL,
	        'IsVolatile' INTEGER NOT NULL
        );
      CREATE INDEX IF NOT EXISTS 'items_database_state' ON 'Items' ('Database', 'State');";

    private const string Table = "Items";

    public ItemOperationsStorage(IDbQueryRunner dbQueryRunner)
      : base(Table, dbQueryRunner, PreparationQuery)
    {
    }

    public IEnumerable<ItemOperation> GetAllLazy(string databaseName, QueryConcurrencyMode queryConcurrencyMode)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      // In Shared mode this query already has a WHERE, so paging appends "AND Id > @lastId ORDER
      // BY Id LIMIT @limit".
      return QueryLazyImpl(queryConcurrencyMode, "SELECT * FROM Items WHERE Database = @db", new { db = databaseName });
    }

    public int GetCount(string databaseName)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      // COUNT(*) always yields exactly one row, so Single cannot fail for an unknown database; it
      // returns 0.
      return DbQueryRunner.Query<int>("SELECT COUNT(*) FROM Items WHERE Database = @db", new { db = databaseName }).Single();
    }

    public int GetCount(string databaseName, OperationState state)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      return DbQueryRunner.Query<int>("SELECT COUNT(*) FROM Items WHERE Database = @db AND State = @state", new { db = databaseName, state = state }).Single();
    }

    public List<ItemOperation> GetOperations(string databaseName, Guid parentId)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      // Unlike the Lazy variants, this returns a fully built list of every row in the database
      // whose ParentId equals parentId.
      return DbQueryRunner.Query<ItemOperation>("SELECT * FROM Items WHERE Database = @db AND ParentId = @parentId", new { db = databaseName, parentId = parentId });
    }

    public IEnumerable<ItemOperation> GetOperationsLazy(string databaseName, OperationState state, QueryConcurrencyMode queryConcurrencyMode)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      return QueryLazyImpl(queryConcurrencyMode, "SELECT * FROM Items WHERE Database = @db AND State = @state", new {db = databaseName, state = state });
    }

    public IEnumerable<ItemOperation> GetVolatileOperationsLazy(string databaseName, QueryConcurrencyMode queryConcurrencyMode)
    {
      Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

      return QueryLazyImpl(queryConcurrencyMode, "SELECT * FROM Items WHERE Database = @db AND IsVolatile = 1", new { db = databaseName });
    }

    public override void Insert(IEnumerable<ItemOperation> operations)
    {
      Assert.ArgumentNotNull(operations, nameof(operations));

      // Id is left out of the column list so SQLite's AUTOINCREMENT assigns it; any Id set on the
      // passed objects is ignored.
      DbQueryRunner.ExecuteInSingleTransaction(@"INSERT INTO Items (Database, ItemId, ParentId, Name, ModificationState, State, IgnoreReason, Result, IsVolatile) VALUES (@Database, @ItemId, @ParentId, @Name, @ModificationState, @State, @IgnoreReason, @Result, @IsVolatile)",
        operations.Select(item => new
        {
          item.Database,
          item.ItemId,
          item.ParentId,
          item.Name,
          item.ModificationState,
          item.State,
          item.IgnoreReason,
          item.Result,
          item.IsVolatile
        }));
    }

    public void UpdateModificationAndOperationState(IEnumerable<ModificationAndOperationStateUpdate> updates)
    {
      Assert.ArgumentNotNull(updates, nameof(updates));

      // Rows are matched on the storage Id taken from OperationId; an Id with no row updates
      // nothing.
      DbQueryRunner.ExecuteInSingleTransaction(@"UPDATE Items SET ModificationState = @modificationState, State = @operationState WHERE Id = @id",
        updates.Select(update => new { modificationState = update.ModificationState, operationState = update.OperationState, id = update.OperationId }));
    }

    public void UpdateParentId(Guid oldParentId, Guid newParentId)
    {
      // No Database filter applies, so rows under oldParentId in every database move to
      // newParentId.
      var sql = $@"UPDATE Items SET ParentId = @newParentId WHERE ParentId = @oldParentId";
      DbQueryRunner.Execute(sql, new { newParentId, oldParentId });
    }
  }
}
