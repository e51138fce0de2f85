namespace Sitecore.ExpressMigration.Core.Database.Sqlite
{
    using System.Data;
    using System.Data.SQLite;
    using Sitecore.ExpressMigration.Core.Diagnostics;

    /// <summary>
    /// Produces SQLite connections.
    /// </summary>
    public class SqliteConnectionFactory : IDbConnectionFactory
    {
        /// <summary>
        /// Creates a new connection.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The created connection.</returns>
        public IDbConnection CreateConnection(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            // Only a connection object is created here; callers must open it.
            return new SQLiteConnection(connectionString);
        }
    }
}
