/*
 * Reads source form and field rows from SQL Server with keyset paging. Each query takes the next
 * pageSize rows, ordered by Id, whose Id is greater than the last Id already returned.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Database.SqlServer
{
    public class SqlServerWffm24DataProvider : ISourceFormDataProvider
    {
        private readonly IDbQueryRunner _dbQueryRunner;

        public SqlServerWffm24DataProvider(IDbQueryRunner dbQueryRunner)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));

            _dbQueryRunner = dbQueryRunner;
        }

        public IEnumerable<IReadOnlyCollection<FieldDataRow>> GetFieldDataRowsLazy(int pageSize)
        {
            var sql = $"SELECT TOP {pageSize} " +
                        "[Id], [FieldId], [FormId], [Value], [Data], [FieldName] FROM [Field]";
            return GetOrderedRowsLazy<FieldDataRow>(sql, pageSize, row => row.Id);
        }

        public IEnumerable<IReadOnlyCollection<FormDataRow>> GetFormDataRowsLazy(int pageSize)
        {
            var sql = $"SELECT TOP {pageSize} " +
                        "[Id], [FormItemId], [SessionId], [Timestamp], [Data] FROM [Form]";
            return GetOrderedRowsLazy<FormDataRow>(sql, pageSize, row => row.Id);
        }

        /// <summary>
        /// As an iterator, this sends no query until it is enumerated, and each new enumeration
        /// starts again from Guid.Empty.
        /// </summary>
        private IEnumerable<IReadOnlyCollection<T>> GetOrderedRowsLazy<T>(string sql, int pageSize, Func<T, Guid> getIdFunc)
        {
            // The filter and ordering are appended to the callers' text, so that text must end
            // with its FROM clause.
            sql += " WHERE [Id] > @lastId ORDER BY [Id]";
            var next = true;
            var lastId = Guid.Empty;
            // Example with pageSize 100: 250 rows give pages of 100, 100 and 50, and the short
            // page ends the loop without a fourth query. Exactly 200 rows need a third query,
            // which returns nothing and stops the loop.
            while (next)
            {
                var rows = _dbQueryRunner.Query<T>(sql, new { lastId });
                if (rows.Count == 0)
                {
                    yield break;
                }
                if (rows.Count < pageSize)
                {
                    next = false;
                }
                // Because of the ORDER BY, the last row holds the largest Id in the page, so it
                // becomes the lower bound for the next query.
                lastId = getIdFunc(rows[rows.Count - 1]);
                yield return rows;
            }
        }
    }
}
