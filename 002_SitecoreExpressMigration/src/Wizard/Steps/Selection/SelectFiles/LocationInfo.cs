/*
 * Maps each location key to its root folder, built once from the given location providers.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class LocationInfo
  {
    public IEnumerable<string> AllLocationKeys
    {
      get
      {
        return this.Mappings.Keys;
      }
    }

    private Dictionary<string, string> Mappings { get; }

    public LocationInfo(IEnumerable<ILocationProvider> locationProviders)
    {
      Assert.ArgumentNotNull(locationProviders, nameof(locationProviders));

      // ToDictionary throws on duplicate provider keys, and the default comparer is
      // case-sensitive.
      this.Mappings = locationProviders.ToDictionary(p => p.Key, p => p.RootFolder);
    }

    public string GetLocationRoot(string locationKey)
    {
      Assert.ArgumentNotNullOrEmpty(locationKey, nameof(locationKey));

      // An unknown key throws KeyNotFoundException.
      return this.Mappings[locationKey];
    }
  }
}
