/*
 * Specializes IDbConnectionFactory for SQL Server by creating the concrete SqlConnection and
 * SqlCommand types from SqlClient.
 */
using System.Data.SqlClient;

namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    public interface ISqlServerConnectionFactory : IDbConnectionFactory
    {
        SqlCommand CreateSqlCommand(string cmdText, SqlConnection connection);

        SqlConnection CreateSqlConnection(string connectionString);
    }
}
