/*
 * Holds three collaborators, set once in the constructor and exposed as get-only properties. A
 * null for any of them is rejected by Assert.ArgumentNotNull before anything is stored. Unlike
 * Instance, it has no configuration, no item data providers and no version, and its location
 * container pairs key location providers with read-only location providers.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  /// <summary>
  /// The instance compared with the source: item info, read-only locations and security keys.
  /// </summary>
  public class ComparisonInstance : IComparisonInstance
  {
    public ComparisonInstance(
      InstanceItemInfoProviders itemInfoProviders,
      ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> locations,
      IKeySecurityProvider securityProvider)
    {
      Assert.ArgumentNotNull(itemInfoProviders, nameof(itemInfoProviders));
      Assert.ArgumentNotNull(locations, nameof(locations));
      Assert.ArgumentNotNull(securityProvider, nameof(securityProvider));

      this.ItemInfoProviders = itemInfoProviders;
      this.Locations = locations;
      this.SecurityProvider = securityProvider;
    }

    public InstanceItemInfoProviders ItemInfoProviders { get; }

    public ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> Locations { get; }

    public IKeySecurityProvider SecurityProvider { get; }
  }
}
