/*
 * Builds SQL Server item and security data providers for one connection string from three injected
 * factories. Each create call makes a fresh query runner bound to that connection string and the
 * shared connection factory. The security provider also gets a bulk inserter for the same string,
 * which its Add methods write through.
 */
namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    using Data;
    using Diagnostics;
    using Security;

    public class SqlServerDataProviderFactory : IDataProviderFactory
    {
        private readonly IBulkInsertFactory bulkInsertFactory;
        private readonly ISqlServerConnectionFactory connectionFactory;
        private readonly IDbQueryRunnerFactory queryRunnerFactory;

        public SqlServerDataProviderFactory(ISqlServerConnectionFactory connectionFactory, IDbQueryRunnerFactory queryRunnerFactory, IBulkInsertFactory bulkInsertFactory)
        {
            Assert.ArgumentNotNull(queryRunnerFactory, nameof(queryRunnerFactory));
            Assert.ArgumentNotNull(bulkInsertFactory, nameof(bulkInsertFactory));
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));
            
            this.queryRunnerFactory = queryRunnerFactory;
            this.connectionFactory = connectionFactory;
            this.bulkInsertFactory = bulkInsertFactory;
        }

        public IItemDataProvider CreateItemDataProvider(string connectionString)
        {
            // A null or empty connection string is rejected before any runner is created.
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            var queryRunner = CreateQueryRunner(connectionString);

            return new SqlServerItemDataProvider(queryRunner);
        }

        public ISecurityDataProvider CreateSecurityDataProvider(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            var queryRunner = CreateQueryRunner(connectionString);
            var bulkInsert = bulkInsertFactory.CreateBulkInsert(connectionString);
            
            return new SqlServerSecurityDataProvider(queryRunner, bulkInsert);
        }

        /// <summary>
        /// Each provider gets its own runner; no runner is cached or shared between calls.
        /// </summary>
        private IDbQueryRunner CreateQueryRunner(string connectionString)
        {
            return queryRunnerFactory.CreateRunner(connectionString, connectionFactory);
        }
    }
}
