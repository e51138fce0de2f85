namespace Sitecore.ExpressMigration.Core.Database
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Helpers;

    /// <summary>
    /// Produces <see cref="IDbQueryRunner"/>s that are retrying to lessen the impact of deadlocks and other temporary errors.
    /// </summary>
    public class RetryingDbQueryRunnerFactory : IDbQueryRunnerFactory
    {
        /// <summary>
        /// The retryer.
        /// </summary>
        private readonly IRetryer retryer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetryingDbQueryRunnerFactory"/> class.
        /// </summary>
        /// <param name="retryer">The retryer.</param>
        public RetryingDbQueryRunnerFactory(IRetryer retryer)
        {
            // One retryer instance is shared by all runners this factory creates, so its policy
            // applies to each of them.
            Assert.ArgumentNotNull(retryer, nameof(retryer));

            this.retryer = retryer;
        }

        /// <summary>
        /// Creates the runner.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connectionFactory">The connection factory.</param>
        /// <returns>The query runner.</returns>
        public IDbQueryRunner CreateRunner(string connectionString, IDbConnectionFactory connectionFactory)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));

            // The plain runner is wrapped so that every call going through the returned runner
            // except ExecuteNested is retried by the shared retryer.
            var dbQueryRunner = new DbQueryRunner(connectionString, connectionFactory);
            return new RetryingDbQueryRunner(dbQueryRunner, this.retryer);
        }
    }
}
