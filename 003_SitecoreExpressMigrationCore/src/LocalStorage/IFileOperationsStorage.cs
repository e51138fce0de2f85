/*
 * Stores file operations. It adds lookup by location key and relative path, counts overall or by
 * state, and lazy reads of all operations or of those in one state. The lazy reads use Exclusive
 * QueryConcurrencyMode unless told otherwise.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public interface IFileOperationsStorage : IOperationStorage<FileOperation>
    {
        FileOperation FindOperationByPath(string locationKey, string relativePath);

        IEnumerable<FileOperation> GetAllLazy(QueryConcurrencyMode queryConcurrencyMode = QueryConcurrencyMode.Exclusive);

        int GetCount();

        int GetCount(OperationState state);

        IEnumerable<FileOperation> GetOperationsLazy(OperationState state, QueryConcurrencyMode queryConcurrencyMode = QueryConcurrencyMode.Exclusive);
    }
}
