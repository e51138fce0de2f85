/*
 * Stores item operations partitioned by database name. It offers counts, lazy reads of all
 * operations, of one state or of volatile operations, and the list of operations under a parent
 * ID. It also updates modification state and operation state together, and moves operations from
 * an old parent ID to a new one. Lazy reads use Exclusive QueryConcurrencyMode unless told
 * otherwise.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public interface IItemOperationsStorage : IOperationStorage<ItemOperation>
    {
        IEnumerable<ItemOperation> GetAllLazy(string databaseName, QueryConcurrencyMode queryConcurrencyMode = QueryConcurrencyMode.Exclusive);

        int GetCount(string databaseName);

        int GetCount(string databaseName, OperationState state);

        List<ItemOperation> GetOperations(string databaseName, Guid parentId);

        IEnumerable<ItemOperation> GetOperationsLazy(string databaseName, OperationState state, QueryConcurrencyMode queryConcurrencyMode = QueryConcurrencyMode.Exclusive);

        IEnumerable<ItemOperation> GetVolatileOperationsLazy(string databaseName, QueryConcurrencyMode queryConcurrencyMode = QueryConcurrencyMode.Exclusive);

        void UpdateModificationAndOperationState(IEnumerable<ModificationAndOperationStateUpdate> updates);

        void UpdateParentId(Guid oldParentId, Guid newParentId);
    }
}
