/*
 * Holds an ordered, non-empty list of keyed locations with the configuration provider. It serves
 * the first one as the default and finds others by a case-insensitive key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Files
{
  /// <summary>
  /// Keyed locations of an instance; the first one is the default. Keys are matched ignoring case.
  /// </summary>
  public class LocationContainer<TProvider, TConfiguration> : ILocationContainer<TProvider, TConfiguration>
    where TProvider : IKeyLocationProvider
    where TConfiguration : IReadOnlyLocationProvider
  {
    public LocationContainer(ICollection<TProvider> providers, TConfiguration configuration)
    {
      Assert.ArgumentNotNull(providers, nameof(providers));
      // A non-empty list is needed because Default calls First, which would throw on an empty one.
      Assert.ArgumentCondition(providers.Count > 0, nameof(providers), "At least one location is expected.");
      Assert.ArgumentNotNull(configuration, nameof(configuration));

      // A copy, so later changes to the caller's collection do not change the locations.
      this.Providers = providers.ToList();
      this.Configuration = configuration;
    }

    public TConfiguration Configuration { get; }

    public TProvider Default => this.Providers.First();

    public IEnumerable<TProvider> Providers { get; }

    public TProvider GetLocation(string key)
    {
      // A null key matches only a provider whose key is also null.
      var location = this.Providers.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
      Assert.IsTrue(location != null, k => $"Unknown location key: '{k}'.", key);
      return location;
    }
  }
}
