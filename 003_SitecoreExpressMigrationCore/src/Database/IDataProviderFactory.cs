/*
 * Creates item and security data providers, each bound to the connection string that is passed in.
 */
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IDataProviderFactory
  {
    IItemDataProvider CreateItemDataProvider(string connectionString);
    ISecurityDataProvider CreateSecurityDataProvider(string connectionString);
  }
}
