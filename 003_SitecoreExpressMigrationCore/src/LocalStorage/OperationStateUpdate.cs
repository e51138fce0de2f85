/*
 * Immutable pair of an operation id and state; FromOperation asserts that the operation is not
 * null and reads its Id and State once, at call time.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
	public class OperationStateUpdate
	{
		public OperationStateUpdate(long operationId, OperationState state)
		{
			OperationId = operationId;
			State = state;
		}

		public long OperationId { get; }
		public OperationState State { get; }

		public static OperationStateUpdate FromOperation(IOperation operation)
		{
			Assert.ArgumentNotNull(operation, nameof(operation));
			return new OperationStateUpdate(operation.Id, operation.State);
		}
	}
}
