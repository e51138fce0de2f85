/*
 * Groups the parts of one full instance: its configuration, the item info and item data providers
 * of the core and master databases, a location container with ordinary location providers on both
 * sides, a security data provider, and its SitecoreVersion. Every member is get-only and set only
 * in the constructor. Compared with ComparisonInstance, it adds the configuration, item data and
 * version.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  /// <summary>
  /// A full instance: configuration, item and security data, writable locations and version.
  /// </summary>
  public class Instance : IInstance
  {
    public Instance(
      IInstanceConfiguration configuration,
      InstanceItemInfoProviders itemInfoProviders,
      InstanceItemDataProviders itemDataProviders,
      ILocationContainer<ILocationProvider, ILocationProvider> locations,
      ISecurityDataProvider securityDataProvider,
      SitecoreVersion version)
    {
      // Every check runs before the first assignment, so a null argument stops construction before
      // any property is set.
      Assert.ArgumentNotNull(configuration, nameof(configuration));
      Assert.ArgumentNotNull(itemInfoProviders, nameof(itemInfoProviders));
      Assert.ArgumentNotNull(itemDataProviders, nameof(itemDataProviders));
      Assert.ArgumentNotNull(locations, nameof(locations));
      Assert.ArgumentNotNull(securityDataProvider, nameof(securityDataProvider));
      Assert.ArgumentNotNull(version, nameof(version));

      this.Configuration = configuration;
      this.ItemInfoProviders = itemInfoProviders;
      this.ItemDataProviders = itemDataProviders;
      this.Locations = locations;
      this.SecurityDataProvider = securityDataProvider;
      this.Version = version;
    }

    public IInstanceConfiguration Configuration { get; }

    public InstanceItemDataProviders ItemDataProviders { get; }

    public InstanceItemInfoProviders ItemInfoProviders { get; }

    /// <summary>
    /// Both type arguments are ILocationProvider, where ComparisonInstance uses key and read-only
    /// providers.
    /// </summary>
    public ILocationContainer<ILocationProvider, ILocationProvider> Locations { get; }

    public ISecurityDataProvider SecurityDataProvider { get; }

    public SitecoreVersion Version { get; }
  }
}
