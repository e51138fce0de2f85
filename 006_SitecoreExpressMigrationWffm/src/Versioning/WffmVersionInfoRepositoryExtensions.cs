using System.Linq;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Wffm.Versioning
{
    public static class WffmVersionInfoRepositoryExtensions
    {
        /// <summary>
        /// Throws for a module version the repository does not know.
        /// </summary>
        public static WffmVersionInfo FindWffmVersionInfo(this IWffmVersionInfoRepository repository, SitecoreVersion version)
        {
            return repository.GetVersionInfo().Single(info => info.Version == version);
        }
    }
}
