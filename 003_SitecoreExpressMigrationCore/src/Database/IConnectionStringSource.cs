/*
 * Exposes a single connection string to its consumers.
 */
namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IConnectionStringSource
  {
    string ConnectionString { get; }
  }
}
