/*
 * Marks rule-specific nodes within an XmlDocument, changing the document in place because nothing
 * is returned.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
    public interface IRuleSpecificNodeDiscoverer
    {
        void HighlightRuleSpecificNodes(XmlDocument document);
    }
}
