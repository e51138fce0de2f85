/*
 * Reads source form and field rows from a SQLite database. Unlike the SQL Server reader, it sends
 * one query per table with no ORDER BY and no paging in the SQL. The lazily read results are then
 * split into pages by ToPartitions.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Database.Sqlite
{
    public class SqliteWffm24DataProvider : ISourceFormDataProvider
    {
        private readonly IDbQueryRunner _dbQueryRunner;

        public SqliteWffm24DataProvider(IDbQueryRunner dbQueryRunner)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));

            _dbQueryRunner = dbQueryRunner;
        }

        public IEnumerable<IReadOnlyCollection<FieldDataRow>> GetFieldDataRowsLazy(int pageSize)
        {
            var sql = "SELECT [Id], [FieldId], [FormId], [Value], [Data], [FieldName] FROM [Field]";
            return GetRowsLazy<FieldDataRow>(sql, pageSize);
        }

        public IEnumerable<IReadOnlyCollection<FormDataRow>> GetFormDataRowsLazy(int pageSize)
        {
            var sql = "SELECT [Id], [FormItemId], [SessionId], [Timestamp], [Data] FROM [Form]";
            return GetRowsLazy<FormDataRow>(sql, pageSize);
        }

        private IEnumerable<IReadOnlyCollection<T>> GetRowsLazy<T>(string sql, int pageSize)
        {
            // The query takes no parameters. pageSize goes only to ToPartitions and never into the
            // SQL, so one query serves every page.
            return _dbQueryRunner.QueryLazy<T>(sql, null).ToPartitions(pageSize);
        }
    }
}
