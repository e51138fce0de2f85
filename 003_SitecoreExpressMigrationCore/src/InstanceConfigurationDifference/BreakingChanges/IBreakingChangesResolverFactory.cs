/*
 * Builds a configuration breaking-changes resolver for a given pair of source and target versions.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public interface IBreakingChangesResolverFactory
    {
        IConfigurationBreakingChangesResolver CreateBreakinfChangesResolver(SitecoreVersion sourceVersion, SitecoreVersion targetVersion);
    }
}
