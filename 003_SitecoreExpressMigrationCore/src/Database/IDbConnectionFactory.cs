/*
 * Creates an IDbConnection for a connection string, without exposing the concrete provider type.
 */
using System.Data;

namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IDbConnectionFactory
  {
    IDbConnection CreateConnection(string connectionString);
  }
}
