/*
 * Immutable carrier that pairs an operation id with a modification state and an operation state,
 * all set once in the constructor and exposed through read-only properties.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public class ModificationAndOperationStateUpdate
    {
        public ModificationAndOperationStateUpdate(
            long operationId,
            ModificationState modificationState,
            OperationState operationState)
        {
            OperationId = operationId;
            ModificationState = modificationState;
            OperationState = operationState;
        }

        public ModificationState ModificationState { get; }
        public long OperationId { get; }
        public OperationState OperationState { get; }
    }
}
