namespace Sitecore.ExpressMigration.Core.VolatileItems
{
    using Diagnostics;
    using LocalStorage.Operations;

    /// <summary>
    /// Two operations that match
    /// </summary>
    public class VolatileOperationMatch
    {
        /// <summary>
        /// Gets comparison operation
        /// </summary>
        public ItemOperation ComparisonOperation { get; }

        /// <summary>
        /// Gets source operation
        /// </summary>
        public ItemOperation SourceOperation { get; }

        /// <summary>
        /// Creates instance of VolatileOperationMatch
        /// </summary>
        /// <param name="comparisonOperation">Comparison (delete) operation.</param>
        /// <param name="sourceOperation">Source (new) operation.</param>
        public VolatileOperationMatch(ItemOperation comparisonOperation, ItemOperation sourceOperation)
        {
            Assert.ArgumentNotNull(comparisonOperation, nameof(comparisonOperation));
            Assert.ArgumentNotNull(sourceOperation, nameof(sourceOperation));

            ComparisonOperation = comparisonOperation;
            SourceOperation = sourceOperation;
        }
    }
}
