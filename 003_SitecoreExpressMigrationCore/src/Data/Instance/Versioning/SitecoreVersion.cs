/*
 * Holds a version as major, minor, an optional patch and a revision, read from text such as "8.2
 * rev. 170407" or "9.0.1 rev. 171219" and written back in that shape. TryParse turns the "rev"
 * marker into a dot, splits on dots and takes three or four numeric parts; Parse and
 * ParseIfPresent wrap it. Ordering compares major, minor, patch (a missing patch counts as zero)
 * and then revision. Equals and every operator go through CompareTo, so "8.2 rev. 5" equals "8.2.0
 * rev. 5" even though each prints differently.
 */
namespace Sitecore.ExpressMigration.Core.Data.Instance.Versioning
{
  using System;
  using System.Globalization;

  using Diagnostics;

  public class SitecoreVersion : IComparable<SitecoreVersion>
  {
    /// <summary>
    /// Null when no patch was given; Patch then reads zero, while ToString leaves the patch out.
    /// </summary>
    private readonly int? patch;

    public int Major { get; }

    public int Minor { get; }

    public int Patch => this.patch ?? 0;

    public int Revision { get; }

    public SitecoreVersion(int major, int minor, int patch, int revision) : this(major, minor, (int?)patch, revision)
    {
    }

    public SitecoreVersion(int major, int minor, int revision) : this(major, minor, null, revision)
    {
    }

    /// <summary>
    /// Copies the parts of a version, keeping whether it had a patch.
    /// </summary>
    protected SitecoreVersion(SitecoreVersion version) : this(version.Major, version.Minor, version.patch, version.Revision)
    {
    }

    /// <summary>
    /// Every constructor ends here, and each part is checked to be zero or more.
    /// </summary>
    private SitecoreVersion(int major, int minor, int? patch, int revision)
    {
      Assert.ArgumentCondition(major > -1, nameof(major), "Should be greater or equal zero.");
      Assert.ArgumentCondition(minor > -1, nameof(minor), "Should be greater or equal zero.");
      Assert.ArgumentCondition(!patch.HasValue || patch.Value > -1, nameof(patch), "Should be greater or equal zero.");
      Assert.ArgumentCondition(revision > -1, nameof(revision), "Should be greater or equal zero.");

      this.Major = major;
      this.Minor = minor;
      this.patch = patch;
      this.Revision = revision;
    }

    public static SitecoreVersion Parse(string value)
    {
      Assert.ArgumentNotNullOrEmpty(value, nameof(value));

      SitecoreVersion version;
      if (!TryParse(value, out version))
      {
        throw new InvalidOperationException($"Unable to parse string as Sitecore Version: '{value}'.");
      }

      return version;
    }

    /// <summary>
    /// Only null gives null; an empty string still goes to Parse and fails its argument check.
    /// </summary>
    public static SitecoreVersion ParseIfPresent(string value)
    {
      if (value == null)
      {
        return null;
      }

      return Parse(value);
    }

    public static bool TryParse(string value, out SitecoreVersion result)
    {
      Assert.ArgumentNotNullOrEmpty(value, nameof(value));

      result = null;

      // "rev." must be replaced before "rev", or "rev." would become ".." and split into an empty
      // part that fails to parse.
      value = value.Replace("rev.", ".");

      value = value.Replace("rev", ".");
      // Example: "9.0.1 rev. 171219" becomes "9.0.1 . 171219" and splits into four parts;
      // NumberStyles.Number allows the spaces around " 171219".
      var components = value.Split(new[] { '.' });
      if (components.Length != 3 && components.Length != 4)
      {
        return false;
      }

      int major, minor;
      int? patch = null;
      int revision;
      var cultureInfo = CultureInfo.InvariantCulture;

      var index = 0;
      if (!int.TryParse(components[index++], NumberStyles.Number, cultureInfo, out major))
      {
        return false;
      }

      if (!int.TryParse(components[index++], NumberStyles.Number, cultureInfo, out minor))
      {
        return false;
      }

      // Only four parts carry a patch; with three, the third part is the revision.
      if (components.Length > 3)
      {
        int tempPatch;
        if (!int.TryParse(components[index++], NumberStyles.Number, cultureInfo, out tempPatch))
        {
          return false;
        }

        patch = tempPatch;
      }

      if (!int.TryParse(components[index], NumberStyles.Number, cultureInfo, out revision))
      {
        return false;
      }

      result = new SitecoreVersion(major, minor, patch, revision);
      return true;
    }

    public int CompareTo(SitecoreVersion other)
    {
      // Null sorts below any version.
      if (other == null)
      {
        return 1;
      }

      var comparison = this.Major.CompareTo(other.Major);
      if (comparison != 0)
      {
        return comparison;
      }

      comparison = this.Minor.CompareTo(other.Minor);
      if (comparison != 0)
      {
        return comparison;
      }

      comparison = this.Patch.CompareTo(other.Patch);
      if (comparison != 0)
      {
        return comparison;
      }

      return this.Revision.CompareTo(other.Revision);
    }

    public override bool Equals(object obj)
    {
      // A non-version or null obj becomes null here, so CompareTo returns 1 and Equals is false.
      var other = obj as SitecoreVersion;
      return this.CompareTo(other) == 0;
    }

    /// <summary>
    /// Each part goes into its own 8-bit slot, and values above 255 overlap other slots. Equal
    /// versions still hash alike because Patch, not the nullable field, is used.
    /// </summary>
    public override int GetHashCode() => (this.Major << 24) | (this.Minor << 16) | (this.Patch << 8) | (this.Revision);

    public override string ToString() => this.ToString(forcePatch: false);

    public string ToString(bool forcePatch)
    {
      // forcePatch prints a zero patch for versions without one, giving "8.2.0 rev. 5" rather than
      // "8.2 rev. 5".
      var formatString = this.patch.HasValue || forcePatch
        ? "{0}.{1}.{2} rev. {3}"
        : "{0}.{1} rev. {3}";

      return string.Format(CultureInfo.InvariantCulture, formatString, this.Major, this.Minor, this.Patch, this.Revision);
    }

    public static bool operator ==(SitecoreVersion left, SitecoreVersion right)
    {
      // Also covers both sides being null.
      if (ReferenceEquals(left, right))
      {
        return true;
      }

      // A null left with a non-null right is unequal; a non-null left with a null right reaches
      // CompareTo, which returns 1.
      if (ReferenceEquals(left, null))
      {
        return false;
      }

      return left.CompareTo(right) == 0;
    }

    public static bool operator >(SitecoreVersion left, SitecoreVersion right)
    {
      // The ordering operators need a non-null left; a null right counts as the lowest version.
      Assert.ArgumentNotNull(left, nameof(left));
      return left.CompareTo(right) > 0;
    }

    public static bool operator >=(SitecoreVersion left, SitecoreVersion right)
    {
      Assert.ArgumentNotNull(left, nameof(left));
      return left.CompareTo(right) >= 0;
    }

    public static bool operator !=(SitecoreVersion left, SitecoreVersion right)
    {
      return !(left == right);
    }

    public static bool operator <(SitecoreVersion left, SitecoreVersion right)
    {
      Assert.ArgumentNotNull(left, nameof(left));
      return left.CompareTo(right) < 0;
    }

    public static bool operator <=(SitecoreVersion left, SitecoreVersion right)
    {
      Assert.ArgumentNotNull(left, nameof(left));
      return left.CompareTo(right) <= 0;
    }
  }
}
