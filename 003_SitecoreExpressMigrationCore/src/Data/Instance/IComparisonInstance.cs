/*
 * View of an instance used for comparison: item info providers, key-based locations and a key
 * security provider, with no configuration or data providers.
 */
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  public interface IComparisonInstance
  {
    InstanceItemInfoProviders ItemInfoProviders { get; }
    ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> Locations { get; }
    IKeySecurityProvider SecurityProvider { get; }
  }
}
