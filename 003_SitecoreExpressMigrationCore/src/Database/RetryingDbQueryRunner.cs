namespace Sitecore.ExpressMigration.Core.Database
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Helpers;

    /// <summary>
    /// A <see cref="IDbQueryRunner"/> that automatically retries its actions in case of transient database connectivity problems.
    /// </summary>
    public class RetryingDbQueryRunner : IDbQueryRunner
    {
        /// <summary>
        /// The database query runner.
        /// </summary>
        private readonly IDbQueryRunner dbQueryRunner;

        /// <summary>
        /// The retryer.
        /// </summary>
        private readonly IRetryer retryer;

        /// <summary>
        /// Retrying implementation of <see cref="IDbQueryRunner"/> that uses <see cref="IDbQueryRunner"/> to query the database.
        /// </summary>
        /// <param name="dbQueryRunner">The database query runner.</param>
        /// <param name="retryer">The retryer.</param>
        public RetryingDbQueryRunner(IDbQueryRunner dbQueryRunner, IRetryer retryer)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
            Assert.ArgumentNotNull(retryer, nameof(retryer));

            this.dbQueryRunner = dbQueryRunner;
            this.retryer = retryer;
        }

        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        public void Execute(Action<IDbTransaction> action)
        {
            // Each attempt opens a new connection and transaction, so the action may run more than
            // once and must tolerate being repeated after a rollback.
            this.retryer.Execute(() => this.dbQueryRunner.Execute(action));
        }

        /// <summary>
        /// Executes the specified SQL.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        public void Execute(string sql, object param = null)
        {
            this.retryer.Execute(() => this.dbQueryRunner.Execute(sql, param));
        }

        /// <summary>
        /// Executes the in transaction.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        public void ExecuteInSingleTransaction(string sql, IEnumerable param)
        {
            this.retryer.Execute(() => this.dbQueryRunner.ExecuteInSingleTransaction(sql, param));
        }


        /// <summary>
        /// Executes the specified SQL in the specified transaction.
        /// This method does not ensure retrying in case of a transient error.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        public void ExecuteNested(IDbTransaction transaction, string sql, object param = null)
        {
            // This call is not retried, because a retry cannot reopen the caller's transaction;
            // failures go straight to the caller, who owns the transaction.
            this.dbQueryRunner.ExecuteNested(transaction, sql, param);
        }

        /// <summary>
        /// Queries the specified SQL.
        /// </summary>
        /// <typeparam name="T">The type of the result records.</typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <returns>The query results.</returns>
        public List<T> Query<T>(string sql, object param = null)
        {
            // The buffered result is fully read inside each attempt, so a transient failure during
            // reading is retried as well.
            return this.retryer.Execute(() => this.dbQueryRunner.Query<T>(sql, param));
        }

        /// <summary>
        /// Queries the specified SQL.
        /// </summary>
        /// <typeparam name="T">The type of the result records.</typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <returns>The query results.</returns>		
        public IEnumerable<T> QueryLazy<T>(string sql, object param = null)
        {
            // Only creating the lazy sequence is retried; errors raised while the results are
            // enumerated happen outside the retryer.
            return this.retryer.Execute(() => this.dbQueryRunner.QueryLazy<T>(sql, param));
        }
    }
}
