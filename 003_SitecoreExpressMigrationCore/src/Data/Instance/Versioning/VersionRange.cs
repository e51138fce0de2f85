namespace Sitecore.ExpressMigration.Core.Data.Instance.Versioning
{
  using System;

  using Diagnostics;

  /// <summary>
  /// A range of versions written as an interval: "[" and "]" include a bound, "(" and ")" exclude it,
  /// and an empty bound leaves that side open, e.g. "[8.0 rev. 0,8.1 rev. 0)" or "(,8.2 rev. 160729]".
  /// A version without brackets matches only itself. Bounds are in the format of
  /// <see cref="SitecoreVersion.Parse"/>.
  /// </summary>
  public class VersionRange
  {
    private readonly SitecoreVersion minVersion;

    private readonly bool isMinInclusive;

    private readonly SitecoreVersion maxVersion;

    private readonly bool isMaxInclusive;

    private VersionRange(SitecoreVersion minVersion, bool isMinInclusive, SitecoreVersion maxVersion, bool isMaxInclusive)
    {
      this.minVersion = minVersion;
      this.isMinInclusive = isMinInclusive;
      this.maxVersion = maxVersion;
      this.isMaxInclusive = isMaxInclusive;
    }

    public static VersionRange Parse(string value)
    {
      Assert.ArgumentNotNullOrEmpty(value, nameof(value));

      value = value.Trim();
      var first = value[0];
      var last = value[value.Length - 1];
      if (first != '[' && first != '(')
      {
        var version = SitecoreVersion.Parse(value);
        return new VersionRange(version, true, version, true);
      }

      var bounds = value.Substring(1, value.Length - 2).Split(',');
      if ((last != ']' && last != ')') || bounds.Length != 2)
      {
        throw new FormatException($"Unable to parse string as version range: '{value}'.");
      }

      return new VersionRange(ParseBound(bounds[0]), first == '[', ParseBound(bounds[1]), last == ']');
    }

    public bool IsInRange(SitecoreVersion version)
    {
      Assert.ArgumentNotNull(version, nameof(version));

      if (this.minVersion != null)
      {
        var comparison = version.CompareTo(this.minVersion);
        if (comparison < 0 || (comparison == 0 && !this.isMinInclusive))
        {
          return false;
        }
      }

      if (this.maxVersion != null)
      {
        var comparison = version.CompareTo(this.maxVersion);
        if (comparison > 0 || (comparison == 0 && !this.isMaxInclusive))
        {
          return false;
        }
      }

      return true;
    }

    private static SitecoreVersion ParseBound(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? null : SitecoreVersion.Parse(value.Trim());
    }
  }
}
