/*
 * Tests whether an XmlElement matches a particular configuration section.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
    public interface IConfigSectionMatcher
    {
        bool MatchConfigSection(XmlElement element);
    }
}
