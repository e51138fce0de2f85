namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Helpers;

    /// <summary>
    /// Produces <see cref="IBulkInsert"/>s that are retrying to lessen the impact of deadlocks and other temporary errors
    /// that could happen in concurrent scenarios.
    /// </summary>
    public class RetryingSqlServerBulkInsertFactory : IBulkInsertFactory
    {
        /// <summary>
        /// The connection factory
        /// </summary>
        private readonly ISqlServerConnectionFactory connectionFactory;

        /// <summary>
        /// The retryer.
        /// </summary>
        private readonly IRetryer retryer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetryingSqlServerBulkInsertFactory"/> class.
        /// </summary>
        /// <param name="connectionFactory">The connection factory.</param>
        /// <param name="retryer">The retryer.</param>
        public RetryingSqlServerBulkInsertFactory(ISqlServerConnectionFactory connectionFactory, IRetryer retryer)
        {
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));
            Assert.ArgumentNotNull(retryer, nameof(retryer));

            this.connectionFactory = connectionFactory;
            this.retryer = retryer;
        }

        /// <summary>
        /// Creates a new SQL Server bulk insert service.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The bulk inserter.</returns>
        public IBulkInsert CreateBulkInsert(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            // Each call builds a new inserter, so its schema cache lasts only as long as that
            // inserter is used.
            return new RetryingBulkInsert(new SqlServerBulkInsert(connectionString, this.connectionFactory), this.retryer);
        }
    }
}
