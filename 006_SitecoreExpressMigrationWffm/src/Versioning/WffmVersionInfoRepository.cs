using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Wffm.Versioning
{
    /// <summary>
    /// The module versions the plugin knows. A forms database of its own is read in the 2.4 schema
    /// ([Form], [Field]) and written in the 8.2 schema ([FormData], [FieldData]); 8.0 and 8.1 keep
    /// form data in the analytics database, so only their items are migrated.
    /// </summary>
    public class WffmVersionInfoRepository : IWffmVersionInfoRepository
    {
        private static readonly IReadOnlyCollection<WffmVersionInfo> VersionInfo = new[]
        {
            new WffmVersionInfo(SitecoreVersion.Parse("2.4 rev. 151103"), VersionRange.Parse("[6.6 rev. 0,8.0 rev. 0)"), true),
            new WffmVersionInfo(SitecoreVersion.Parse("8.0 rev. 141217"), VersionRange.Parse("[8.0 rev. 0,8.1 rev. 0)"), false),
            new WffmVersionInfo(SitecoreVersion.Parse("8.1 rev. 151217"), VersionRange.Parse("[8.1 rev. 0,8.2 rev. 0)"), false),
            new WffmVersionInfo(SitecoreVersion.Parse("8.2 rev. 160801"), VersionRange.Parse("[8.2 rev. 0,8.3 rev. 0)"), true)
        };

        public IReadOnlyCollection<WffmVersionInfo> GetVersionInfo()
        {
            return VersionInfo;
        }
    }
}
