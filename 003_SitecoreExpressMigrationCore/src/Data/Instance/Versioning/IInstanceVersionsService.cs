/*
 * Lists the instance versions supported as a migration source and, separately, as a migration
 * target.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Versioning
{
  public interface IInstanceVersionsService
  {
    IEnumerable<SitecoreVersion> GetSupportedSourceVersions();
    IEnumerable<SitecoreVersion> GetSupportedTargetVersions();
  }
}
