/*
 * Shared base for SQLite operation tables. The constructor runs the subclass's schema query, and
 * the class then offers deletes by id, state and result updates, and two ways to read.
 * QueryLazyImpl either streams one query through the runner or hands off to QueryLazyPaged, which
 * pages by ascending Id in pages of QueryPageSize rows. Subclasses supply the table name, the
 * schema and the multi-row Insert; the single-row Insert wraps its argument in an array and calls
 * that one.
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
  public abstract class SqliteOperationStorageBase<T> : IOperationStorage<T> where T : IOperation
  {
    /// <summary>
    /// Rows per page in QueryLazyPaged, 10000 by default; it is read when enumeration starts, so a
    /// later change does not affect an enumeration already running.
    /// </summary>
    public int QueryPageSize { get; set; }

    protected IDbQueryRunner DbQueryRunner { get; }

    protected string TableName { get; }

    protected SqliteOperationStorageBase(string tableName, IDbQueryRunner dbQueryRunner, string preparationQuery)
    {
      Assert.ArgumentNotNullOrEmpty(tableName, nameof(tableName));
      Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
      Assert.ArgumentNotNullOrEmpty(preparationQuery, nameof(preparationQuery));

      this.TableName = tableName;
      this.DbQueryRunner = dbQueryRunner;
      this.RunPreparationQuery(preparationQuery);

      this.QueryPageSize = 10000;
    }

    public void Delete(IEnumerable<long> ids)
    {
      Assert.ArgumentNotNull(ids, nameof(ids));

      // Runs one DELETE per id inside one transaction; an id with no row deletes nothing.
      this.DbQueryRunner.ExecuteInSingleTransaction($"DELETE FROM {this.TableName} WHERE Id = @id", ids.Select(id => new { id }));
    }

    public void DeleteAll()
    {
      // The table name is inserted into the SQL text directly and is never passed as a parameter.
      // VACUUM takes a schema name, not a table, so it runs plain, on the whole database.
      this.DbQueryRunner.Execute($@"DELETE FROM {this.TableName}; VACUUM;");
    }

    public void Insert(T operation)
    {
      Assert.ArgumentNotNull(operation, nameof(operation));

      this.Insert(new[] { operation });
    }

    public abstract void Insert(IEnumerable<T> operations);

    public void UpdateState(IEnumerable<OperationStateUpdate> updates)
    {
      Assert.ArgumentNotNull(updates, nameof(updates));

      this.DbQueryRunner.ExecuteInSingleTransaction($@"UPDATE {this.TableName} SET State = @state WHERE Id = @id",
        updates.Select(update => new { state = update.State, id = update.OperationId }));
    }

    public void UpdateStateAndResult(IEnumerable<OperationStateAndResultUpdate> updates)
    {
      Assert.ArgumentNotNull(updates, nameof(updates));

      this.DbQueryRunner.ExecuteInSingleTransaction($@"UPDATE {this.TableName} SET State = @state, Result = @result WHERE Id = @id",
        updates.Select(update => new { state = update.State, result = update.Result, id = update.OperationId }));
    }

    protected IEnumerable<T> QueryLazyImpl(QueryConcurrencyMode queryConcurrencyMode, string query, object param = null)
    {
      // Shared mode reads each page into a list with a separate query, so no reader stays open
      // between pages; enum values outside the two cases throw.
      switch (queryConcurrencyMode)
      {
        case QueryConcurrencyMode.Exclusive:
          return this.DbQueryRunner.QueryLazy<T>(query, param);
        case QueryConcurrencyMode.Shared:
          return this.QueryLazyPaged(query, param);
        default:
          throw new ArgumentOutOfRangeException(nameof(queryConcurrencyMode), queryConcurrencyMode, null);
      }
    }

    protected IEnumerable<T> QueryLazyPaged(string query, object param = null)
    {
      // This is an iterator, so the check runs only when enumeration starts, not when the method
      // is called.
      Assert.ArgumentNotNullOrEmpty(query, nameof(query));

      // -1 is below every AUTOINCREMENT Id, which starts at 1, so the first page begins at the
      // lowest row.
      var lastId = -1L;
      var pageSize = this.QueryPageSize;

      // Any "WHERE" anywhere in the text, in any case, selects AND, so the query must end with its
      // filter and have no ORDER BY or LIMIT of its own.
      var whereOrAnd = query.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) >= 0 ? "AND" : "WHERE";
      var pagedQuery = $"{query} {whereOrAnd} Id > @lastId ORDER BY Id LIMIT @limit";
      List<T> batch;
      // With 25000 rows and pages of 10000, the loop fetches 10000, 10000, then 5000, and stops
      // because 5000 < 10000; at exactly 20000 rows, a third, empty query ends it.
      do
      {
        var dynamicParameters =
          new DynamicParameters(param);
        dynamicParameters.Add("lastId", lastId);
        dynamicParameters.Add("limit", pageSize);
        batch = this.DbQueryRunner.Query<T>(pagedQuery, dynamicParameters);
        foreach (var item in batch)
          yield return item;

        // The cursor moves to the page's last Id, which is its largest because of ORDER BY Id.
        if (batch.Count > 0)
          lastId = batch[batch.Count - 1].Id;
      } while (batch.Count >= pageSize);
    }

    private void RunPreparationQuery(string preparationQuery)
    {
      this.DbQueryRunner.Execute(preparationQuery);
    }
  }
}
