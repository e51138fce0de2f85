namespace Sitecore.ExpressMigration.Core.Data.Instance.Versioning
{
  using System.Collections.Generic;

  using Diagnostics;

  /// <summary>
  /// The supported versions as listed in the configuration, each by its persistent key (e.g.
  /// "8.1 rev. 0"), in the order given. The versions are <see cref="InstanceVersion"/>s, as the
  /// wizard stores a chosen one by its persistent key.
  /// </summary>
  public class ConfigurationBasedInstanceVersionsService : IInstanceVersionsService
  {
    private readonly List<SitecoreVersion> sourceVersions = new List<SitecoreVersion>();

    private readonly List<SitecoreVersion> targetVersions = new List<SitecoreVersion>();

    public void AddSourceVersion([NotNull] string persistentKey)
    {
      Assert.ArgumentNotNullOrEmpty(persistentKey, nameof(persistentKey));

      this.sourceVersions.Add(InstanceVersion.ParseByPersistentKey(persistentKey));
    }

    public void AddTargetVersion([NotNull] string persistentKey)
    {
      Assert.ArgumentNotNullOrEmpty(persistentKey, nameof(persistentKey));

      this.targetVersions.Add(InstanceVersion.ParseByPersistentKey(persistentKey));
    }

    public IEnumerable<SitecoreVersion> GetSupportedSourceVersions()
    {
      return this.sourceVersions;
    }

    public IEnumerable<SitecoreVersion> GetSupportedTargetVersions()
    {
      return this.targetVersions;
    }
  }
}
