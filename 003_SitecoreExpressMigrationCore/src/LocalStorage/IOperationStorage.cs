/*
 * Provides generic storage for operations: insert one or many, delete by IDs or delete all, and
 * batch-update state or state with result. T is contravariant, so a storage for a base operation
 * type can serve where one for a derived type is expected.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public interface IOperationStorage<in T>
        where T : IOperation
    {
        void Delete(IEnumerable<long> ids);

        void DeleteAll();

        void Insert(T operation);

        void Insert(IEnumerable<T> operations);

        void UpdateState(IEnumerable<OperationStateUpdate> updates);

        void UpdateStateAndResult(IEnumerable<OperationStateAndResultUpdate> updates);
    }
}
