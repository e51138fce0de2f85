/*
 * Checks a given connection string; nothing is returned to the caller.
 */
namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IConnectionStringValidator
  {
    void ValidateConnectionString(string connectionString);
  }
}
