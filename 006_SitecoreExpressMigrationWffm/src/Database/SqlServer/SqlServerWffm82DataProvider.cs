/*
 * Writes into the target FormData and FieldData tables. Each Clear method truncates its table,
 * removing every row, and each Insert method hands the rows to the bulk inserter along with the
 * table name.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Database.SqlServer
{
    public class SqlServerWffm82DataProvider : ITargetFormDataProvider
    {
        private readonly IBulkInsert _bulkInsert;
        private readonly IDbQueryRunner _dbQueryRunner;

        public SqlServerWffm82DataProvider(IDbQueryRunner dbQueryRunner, IBulkInsert bulkInsert)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
            Assert.ArgumentNotNull(bulkInsert, nameof(bulkInsert));

            _bulkInsert = bulkInsert;
            _dbQueryRunner = dbQueryRunner;
        }

        public void ClearFieldData()
        {
            _dbQueryRunner.Execute("TRUNCATE TABLE [FieldData]", null);
        }

        public void ClearFormData()
        {
            _dbQueryRunner.Execute("TRUNCATE TABLE [FormData]", null);
        }

        public void InsertFieldData(IEnumerable<FieldDataRow> fieldDataRows)
        {
            // The rows are passed as ITargetFieldDataRow. Covariance allows this because
            // FieldDataRow implements that interface, so the inserter sees the target-side type,
            // not FieldDataRow.
            _bulkInsert.Write<ITargetFieldDataRow>("FieldData", fieldDataRows);
        }

        public void InsertFormData(IEnumerable<FormDataRow> formDataRows)
        {
            // The same applies to FormDataRow, whose SessionId is not a member of
            // ITargetFormDataRow.
            _bulkInsert.Write<ITargetFormDataRow>("FormData", formDataRows);
        }
    }
}
