namespace Sitecore.ExpressMigration.Core.Database
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using Dapper;
    using Sitecore.ExpressMigration.Core.Data;
    using Sitecore.ExpressMigration.Core.Diagnostics;

    /// <summary>
    /// Default implementation of <see cref="IDbQueryRunner"/>
    /// </summary>
    public class DbQueryRunner : IDbQueryRunner
    {
        /// <summary>
        /// The connection factory
        /// </summary>
        private readonly IDbConnectionFactory connectionFactory;

        /// <summary>
        /// The connection string
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// Initializes the <see cref="DbQueryRunner"/> class.
        /// </summary>
        static DbQueryRunner()
        {
            // register ID handler for sqlite
            SqlMapper.AddTypeHandler(new IDTypeHandler());

            // register guid handler for sqlite
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbQueryRunner"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connectionFactory">The connection factory.</param>
        public DbQueryRunner(string connectionString, IDbConnectionFactory connectionFactory)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));
            (connectionFactory as IConnectionStringValidator)?.ValidateConnectionString(connectionString);

            this.connectionString = connectionString;
            this.connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbQueryRunner"/> class.
        /// </summary>
        /// <param name="connectionStringSource">The connection string source.</param>
        /// <param name="connectionFactory">The connection factory.</param>
        public DbQueryRunner(IConnectionStringSource connectionStringSource, IDbConnectionFactory connectionFactory)
        {
            Assert.ArgumentNotNull(connectionStringSource, nameof(connectionStringSource));
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));

            var connectionString = connectionStringSource.ConnectionString;
            (connectionFactory as IConnectionStringValidator)?.ValidateConnectionString(connectionString);
            this.connectionString = connectionString;
            this.connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="action"/> is null.</exception>
        public virtual void Execute(Action<IDbTransaction> action)
        {
            Assert.ArgumentNotNull(action, nameof(action));

            using (var connection = this.CreateOpenConnection())
            {
                using (var transaction = connection.BeginTransaction())
                {
                    // If the action throws, Commit is skipped and disposing the transaction rolls
                    // it back.
                    action(transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Executes the specified SQL.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sql"/> is null.</exception>
        public void Execute(string sql, object param = null)
        {
            Assert.ArgumentNotNullOrEmpty(sql, nameof(sql));

            using (var connection = this.CreateOpenConnection())
            {
                connection.Execute(sql, param);
            }
        }

        /// <summary>
        /// Executes the in transaction.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        public void ExecuteInSingleTransaction(string sql, IEnumerable param)
        {
            Assert.ArgumentNotNullOrEmpty(sql, nameof(sql));
            Assert.ArgumentNotNull(param, nameof(param));

            using (var connection = this.CreateOpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                // Dapper runs the SQL once for each element of param, and all executions commit or
                // roll back together.
                connection.Execute(sql, param, transaction);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Executes the specified SQL in the specified transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        public void ExecuteNested(IDbTransaction transaction, string sql, object param = null)
        {
            Assert.ArgumentNotNull(transaction, nameof(transaction));
            Assert.ArgumentNotNullOrEmpty(sql, nameof(sql));

            // The caller owns both the connection and the transaction; nothing is committed or
            // disposed here.
            transaction.Connection.Execute(sql, param, transaction);
        }

        /// <summary>
        /// Executes the specified SQL.
        /// </summary>
        /// <typeparam name="T">The type of the result records.</typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="sql"/> is null.</exception>
        /// <exception cref="SQLiteException">An exception occurs while creating the connection or querying, 
        /// even if it subsequently leaves the AppDomain.</exception>
        public virtual List<T> Query<T>(string sql, object param = null)
        {
            Assert.ArgumentNotNullOrEmpty(sql, nameof(sql));

            using (var connection = this.CreateOpenConnection())
            {
                // Buffering reads all rows before the connection is disposed; unbuffered results
                // would be read from a closed connection.
                return connection.Query<T>(sql, param, buffered: true).AsList();
            }
        }

        /// <summary>
        /// Executes the specified SQL.
        /// </summary>
        /// <typeparam name="T">The type of the result records.</typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="sql"/> is null.</exception>
        /// <exception cref="SQLiteException">An exception occurs while creating the connection or querying, 
        /// even if it subsequently leaves the AppDomain.</exception>
        public virtual IEnumerable<T> QueryLazy<T>(string sql, object param = null)
        {
            Assert.ArgumentNotNullOrEmpty(sql, nameof(sql));

            // The connection is left unopened and undisposed; Dapper opens it while enumerating,
            // and it is never disposed here.
            var connection = this.connectionFactory.CreateConnection(this.connectionString);
            return connection.Query<T>(sql, param, buffered: false);
        }

        /// <summary>
        /// Creates the open connection.
        /// </summary>
        /// <returns>The initialized connection.</returns>
        protected virtual IDbConnection CreateOpenConnection()
        {
            var connection = this.connectionFactory.CreateConnection(this.connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Handles <see cref="ID"/> to <see cref="IDataParameter"/> conversions. Required for SQLite.
        /// </summary>
        private class IDTypeHandler : SqlMapper.TypeHandler<ID>
        {
            /// <summary>
            /// Returns a value as a strongly typed value.
            /// </summary>
            /// <param name="value">The value to parse.</param>
            /// <returns>The typed value.</returns>
            public override ID Parse(object value)
            {
                // The cast throws InvalidCastException unless the provider returns a Guid value.
                return new ID((Guid)value);
            }

            /// <summary>
            /// Assigns the value of a strongly typed value to a <see cref="T:System.Data.IDataParameter"></see>.
            /// </summary>
            /// <param name="parameter">The parameter.</param>
            /// <param name="value">The value to set.</param>
            public override void SetValue(IDbDataParameter parameter, ID value)
            {
                parameter.DbType = DbType.Guid;
                parameter.Value = value.Guid;
            }
        }

        /// <summary>
        /// Handles <see cref="Guid"/> and string to <see cref="IDataParameter"/> conversions. Required for SQLite.
        /// </summary>
        private class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
        {
            /// <summary>
            /// Returns a value as a strongly typed value.
            /// </summary>
            /// <param name="value">The value to parse.</param>
            /// <returns>The typed value.</returns>
            /// <exception cref="InvalidOperationException">Thrown when unable to parse the value.</exception>
            public override Guid Parse(object value)
            {
                if (value is Guid)
                {
                    return (Guid)value;
                }

                var s = value as string;
                if (s != null)
                {
                    // SQLite can return GUID columns as text, so strings are parsed; a malformed
                    // string throws FormatException.
                    return Guid.Parse(s);
                }

                // Any value that is neither a Guid nor a string, including null, throws here.
                throw new InvalidOperationException(string.Format("Unknown type:{0}", value?.GetType().FullName ?? "null"));
            }

            /// <summary>
            /// Assigns the value of a strongly typed value to a <see cref="T:System.Data.IDataParameter"></see>.
            /// </summary>
            /// <param name="parameter">The parameter.</param>
            /// <param name="value">The value to set.</param>
            public override void SetValue(IDbDataParameter parameter, Guid value)
            {
                parameter.DbType = DbType.Guid;
                parameter.Value = value;
            }
        }
    }
}
