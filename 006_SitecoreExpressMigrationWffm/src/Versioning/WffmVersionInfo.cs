using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Wffm.Versioning
{
    /// <summary>
    /// A module version, the CMS versions it runs on, and whether it keeps submitted form data in
    /// a forms database of its own.
    /// </summary>
    public class WffmVersionInfo
    {
        public WffmVersionInfo(SitecoreVersion version, VersionRange sitecoreVersions, bool isStandaloneDatabaseSupported)
        {
            Version = version;
            SitecoreVersions = sitecoreVersions;
            IsStandaloneDatabaseSupported = isStandaloneDatabaseSupported;
        }

        public bool IsStandaloneDatabaseSupported { get; }

        public VersionRange SitecoreVersions { get; }

        public SitecoreVersion Version { get; }
    }
}
