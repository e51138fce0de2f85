namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    using System.Data;
    using System.Data.SqlClient;
    using Sitecore.ExpressMigration.Core.Diagnostics;

    /// <summary>
    /// Produces SQL Server connections.
    /// </summary>
    public class SqlServerConnectionFactory : ISqlServerConnectionFactory
    {
        /// <summary>
        /// Produces a connection.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The created connection.</returns>
        public IDbConnection CreateConnection(string connectionString)
        {
            return this.CreateSqlConnection(connectionString);
        }

        /// <summary>
        /// Creates a new SQL command instance.
        /// </summary>
        /// <param name="cmdText">The command text.</param>
        /// <param name="connection">The connection.</param>
        /// <returns>The command instance.</returns>
        public SqlCommand CreateSqlCommand(string cmdText, SqlConnection connection)
        {
            // Only the command text is checked; the connection is passed through unchecked.
            Assert.ArgumentNotNullOrEmpty(cmdText, "cmdText");

            // The connection may be null; the command is created unattached.
            return new SqlCommand(cmdText, connection);
        }

        /// <summary>
        /// Produces a connection.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The created connection.</returns>
        public SqlConnection CreateSqlConnection(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            return new SqlConnection(connectionString);
        }
    }
}
