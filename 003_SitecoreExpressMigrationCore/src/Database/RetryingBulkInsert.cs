namespace Sitecore.ExpressMigration.Core.Database
{
    using System.Collections.Generic;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Helpers;

    /// <summary>
    /// Implementation of <see cref="IBulkInsert"/> that retries writes in case of a transient error.
    /// </summary>
    public class RetryingBulkInsert : IBulkInsert
    {
        /// <summary>
        /// The bulk inserter.
        /// </summary>
        private readonly IBulkInsert bulkInsert;

        /// <summary>
        /// The retryer.
        /// </summary>
        private readonly IRetryer retryer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetryingBulkInsert"/> class.
        /// </summary>
        /// <param name="bulkInsert">The bulk inserter.</param>
        /// <param name="retryer">The retryer.</param>
        public RetryingBulkInsert(IBulkInsert bulkInsert, IRetryer retryer)
        {
            // The inner inserter does the actual writing; this class only adds retrying around it.
            Assert.ArgumentNotNull(bulkInsert, nameof(bulkInsert));
            Assert.ArgumentNotNull(retryer, nameof(retryer));

            this.bulkInsert = bulkInsert;
            this.retryer = retryer;
        }

        /// <summary>
        /// Writes the specified rows to the specified destination table.
        /// Results in a new transaction being created every time.
        /// </summary>
        /// <typeparam name="T">The row type.</typeparam>
        /// <param name="destinationTableName">The name of the destination table.</param>
        /// <param name="rows">The rows to insert.</param>
        /// <exception cref="System.Data.SqlClient.SqlException">Unable to insert the bulk.</exception>
        public void Write<T>(string destinationTableName, IEnumerable<T> rows)
        {
            // Each attempt calls Write again with the same rows sequence, so the sequence has to
            // be enumerable more than once and give the same rows each time.
            this.retryer.Execute(() => this.bulkInsert.Write(destinationTableName, rows));
        }
    }
}
