/*
 * Identifies a tree entry by location key and path. Comparison, equality and hashing all ignore
 * case using ordinal rules, so keys that differ only in letter case count as one.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public struct LocFileKey : IEquatable<LocFileKey>, IComparable<LocFileKey>
  {
    public LocFileKey(string locationKey, string path)
    {
      // Only the location must be non-empty; the path may be empty for a location root or null for
      // a root's parent.
      Assert.ArgumentNotNullOrEmpty(locationKey, nameof(locationKey));

      this.LocationKey = locationKey;
      this.Path = path;
    }

    public string LocationKey { get; }

    public string Path { get; }

    public bool Equals(LocFileKey other)
    {
      return this.CompareTo(other) == 0;
    }

    public int CompareTo(LocFileKey other)
    {
      // Sorts by location first, then by path within a location.
      int comparison = string.Compare(this.LocationKey, other.LocationKey, StringComparison.OrdinalIgnoreCase);
      if (comparison != 0)
      {
        return comparison;
      }

      return string.Compare(this.Path, other.Path, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      return obj is LocFileKey && Equals((LocFileKey)obj);
    }

    public override int GetHashCode()
    {
      // Uses the same case-insensitive comparer as CompareTo, so keys that are equal also hash
      // equal; a null path adds 0.
      return (StringComparer.OrdinalIgnoreCase.GetHashCode(this.LocationKey) * 397) ^ (this.Path != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.Path) : 0);
    }
  }
}
