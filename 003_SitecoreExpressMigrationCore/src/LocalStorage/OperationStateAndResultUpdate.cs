/*
 * Immutable snapshot of an operation's id, state and result. FromOperation rejects a null
 * operation and reads those three members once, so later changes to the operation do not alter the
 * update.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
	public class OperationStateAndResultUpdate
	{
		public OperationStateAndResultUpdate(long operationId, OperationState state, OperationResult result)
		{
			OperationId = operationId;
			State = state;
			Result = result;
		}

		public OperationResult Result { get; }
		public long OperationId { get; }
		public OperationState State { get; }

		public static OperationStateAndResultUpdate FromOperation(IOperation operation)
		{
			Assert.ArgumentNotNull(operation, nameof(operation));
			return new OperationStateAndResultUpdate(operation.Id, operation.State, operation.Result);
		}
	}
}
