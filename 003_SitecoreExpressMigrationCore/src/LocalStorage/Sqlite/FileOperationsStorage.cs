/*
 * Stores file operations in a SQLite table named Files, one row per location key and relative
 * path, through the shared IDbQueryRunner. The constructor hands the table name and an idempotent
 * schema script to the base class. Reads map rows to FileOperation, counts return scalars, and
 * Insert writes a batch of operations.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
    public class FileOperationsStorage : SqliteOperationStorageBase<FileOperation>, IFileOperationsStorage, IOperationStorage<FileOperation>
    {
        const string Table = "Files";

        /// <summary>
        /// IF NOT EXISTS lets the script run against an existing database without error. NOCASE
        /// collation makes LocationKey and Path comparisons case-insensitive, so a lookup for
        /// Media\A.jpg also matches media\a.jpg. The composite index serves FindOperationByPath,
        /// and the State index serves the state filters.
        /// </summary>
        const string PreparationQuery = @"CREATE TABLE IF NOT EXISTS 'Files' (
	        'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
	        'LocationKey'	TEXT NOT NULL COLLATE NOCASE,
	        'Path'	TEXT NOT NULL COLLATE NOCASE,
	        'ModificationState'	INTEGER NOT NULL,
	        'State'	INTEGER NOT NULL,
	        'IgnoreReason'	TEXT,
	        'Result'	INTEGER NOT NULL
        );
      CREATE INDEX IF NOT EXISTS 'files_state' ON 'Files' ('State');
      CREATE INDEX IF NOT EXISTS 'files_locationKey_path' ON 'Files' ('LocationKey', 'Path');";

        public FileOperationsStorage(IDbQueryRunner dbQueryRunner)
            : base(Table, dbQueryRunner, PreparationQuery)
        {
        }

        /// <summary>
        /// SingleOrDefault returns null when no row matches and throws if more than one row has the
        /// same location key and path, because the table has no unique constraint on that pair.
        /// </summary>
        public FileOperation FindOperationByPath(string locationKey, string relativePath)
        {
            Assert.ArgumentNotNullOrEmpty(locationKey, nameof(locationKey));
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

            return
                DbQueryRunner.Query<FileOperation>(
                    "SELECT * FROM Files WHERE LocationKey = @location AND Path = @path", new
                    {
                        location = locationKey,
                        path = relativePath
                    }).SingleOrDefault();
        }

        /// <summary>
        /// Lazy reads go through the base class's QueryLazyImpl with the caller's concurrency mode;
        /// this query passes no parameter object.
        /// </summary>
        public IEnumerable<FileOperation> GetAllLazy(QueryConcurrencyMode queryConcurrencyMode)
        {
            return QueryLazyImpl(queryConcurrencyMode, "SELECT * FROM Files", null);
        }

        public int GetCount()
        {
            return DbQueryRunner.Query<int>("SELECT COUNT(*) FROM Files", null).Single();
        }

        public int GetCount(OperationState state)
        {
            return DbQueryRunner.Query<int>("SELECT COUNT(*) FROM Files WHERE State = @state", new
            {
                state
            }).Single();
        }

        public IEnumerable<FileOperation> GetOperationsLazy(OperationState state, QueryConcurrencyMode queryConcurrencyMode)
        {
            return QueryLazyImpl(queryConcurrencyMode, "SELECT * FROM Files WHERE State = @state", new
            {
                state
            });
        }

        /// <summary>
        /// Id is left out so SQLite's AUTOINCREMENT assigns it. Each operation is projected to an
        /// anonymous object whose property names match the @ placeholders, and the projection does
        /// not run until the runner enumerates it.
        /// </summary>
        public override void Insert(IEnumerable<FileOperation> operations)
        {
            Assert.ArgumentNotNull(operations, nameof(operations));

            DbQueryRunner.ExecuteInSingleTransaction(
                "INSERT INTO Files (LocationKey, Path, ModificationState, State, IgnoreReason, Result) VALUES (@LocationKey, @Path, " +
                "@ModificationState, @State, @IgnoreReason, @Result)", operations.Select(item => new
                {
                    item.LocationKey,
                    item.Path,
                    item.ModificationState,
                    item.State,
                    item.IgnoreReason,
                    item.Result
                }));
        }
    }
}
