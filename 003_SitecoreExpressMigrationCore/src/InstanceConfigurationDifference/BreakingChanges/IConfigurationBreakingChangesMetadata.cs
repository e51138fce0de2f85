/*
 * Returns the VersionGroup entries that apply when moving from a source SitecoreVersion to a
 * target SitecoreVersion.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public interface IConfigurationBreakingChangesMetadata
    {
        IEnumerable<VersionGroup> GetVersionGroups(SitecoreVersion source, SitecoreVersion target);
    }
}
