using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
  /// <summary>
  /// Exposes a way to filter the breaking changes reference data between specified version ranges.
  /// </summary>
  public interface IConfigurationBreakingChangesMetadata
  {
    /// <summary>
    /// Gets the version groups.
    /// </summary>
    /// <param name="source">The source version.</param>
    /// <param name="target">The target version.</param>
    /// <returns>The version groups.</returns>
    IEnumerable<VersionGroup> GetVersionGroups(SitecoreVersion source, SitecoreVersion target);
  }

  /// <inheritdoc />
  public class ConfigurationBreakingChangesMetadata : IConfigurationBreakingChangesMetadata
  {
    /// <summary>
    /// Gets the version groups.
    /// </summary>
    protected IEnumerable<VersionGroup> VersionGroups { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationBreakingChangesMetadata"/> class.
    /// </summary>
    /// <param name="versionGroups">The version groups.</param>
    public ConfigurationBreakingChangesMetadata(IEnumerable<VersionGroup> versionGroups)
    {
      Assert.ArgumentNotNull(versionGroups, nameof(versionGroups));

      this.VersionGroups = versionGroups;
    }

    /// <inheritdoc />
    public IEnumerable<VersionGroup> GetVersionGroups(SitecoreVersion source, SitecoreVersion target)
    {
      Assert.ArgumentNotNull(source, nameof(source));
      Assert.ArgumentNotNull(target, nameof(target));

      // Lower bound is exclusive and upper bound inclusive: from source to target, the groups
      // above source up to and including target. When source is at or above target, the result is
      // empty.
      return this.VersionGroups
        .Where(v => v.SitecoreVersion > source && v.SitecoreVersion <= target);
    }
  }
}
