/*
 * Records, while storage entries are visited, the storage key of each location's root entry, which
 * is the entry with an empty path. Later it returns those keys in the order of LocationInfo's
 * location keys and skips any location without a root.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class LocationRootFinderVisitor : IOperationInfoStorageEntriesVisitor<LocFileKey>
  {
    private readonly LocationInfo locationInfo;

    /// <summary>
    /// Ignores case so lowercased keys from storage still match the providers' original keys.
    /// </summary>
    private readonly Dictionary<string, StorageKey> rootKeys = new Dictionary<string, StorageKey>(StringComparer.InvariantCultureIgnoreCase);

    public LocationRootFinderVisitor(LocationInfo locationInfo)
    {
      Assert.ArgumentNotNull(locationInfo, nameof(locationInfo));

      this.locationInfo = locationInfo;
    }

    public IEnumerable<StorageKey> GetRootKeysSnapshot()
    {
      // ToList copies the keys now, so later visits cannot change the returned sequence.
      return this.GetRootKeys().ToList();
    }

    public void Visit(LocFileKey entryKey, StorageKey storageKey)
    {
      if (entryKey.Path == string.Empty)
      {
        // Add throws if a second root entry arrives for the same location.
        this.rootKeys.Add(entryKey.LocationKey, storageKey);
      }
    }

    private IEnumerable<StorageKey> GetRootKeys()
    {
      foreach (string locationKey in this.locationInfo.AllLocationKeys)
      {
        StorageKey key;
        if (this.rootKeys.TryGetValue(locationKey, out key))
        {
          yield return key;
        }
      }
    }
  }
}
