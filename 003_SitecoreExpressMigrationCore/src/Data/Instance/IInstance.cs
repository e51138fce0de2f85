/*
 * Full view of an instance: configuration, item data and item info providers, locations, security
 * data and the Sitecore version. Unlike IComparisonInstance, both location type arguments are
 * ILocationProvider rather than key or read-only providers.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  public interface IInstance
  {
    IInstanceConfiguration Configuration { get; }
    InstanceItemDataProviders ItemDataProviders { get; }
    InstanceItemInfoProviders ItemInfoProviders { get; }
    ILocationContainer<ILocationProvider, ILocationProvider> Locations { get; }
    ISecurityDataProvider SecurityDataProvider { get; }
    SitecoreVersion Version { get; }
  }
}
