/*
 * Marks breaking changes in a configuration XmlDocument for an upgrade from a source version to a
 * target version. The method returns nothing, so the passed document is where results land.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public interface IConfigurationBreakingChangeDiscoverer
    {
        void HighlightBreakingChanges(XmlDocument configuration, SitecoreVersion sourceVersion, SitecoreVersion targetVersion);
    }
}
