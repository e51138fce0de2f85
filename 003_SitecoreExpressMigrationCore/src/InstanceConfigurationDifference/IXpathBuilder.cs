/*
 * Builds XPath strings for an element, either as a location path or as a definition path.
 * Definition paths can include all attributes or a chosen attribute list, optionally skip
 * attributes the element lacks, and can include inner text.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IXpathBuilder
    {
        string BuildElementDefinitionXpath(XmlElement element, IEnumerable<string> attributes, bool includeInnerText, bool skipAbsentAttributes);

        string BuildElementDefinitionXpath(XmlElement element, bool includeAttributes, bool includeInnerText);

        string BuildXpath(XmlElement element, bool includeAttributes, bool includeInnerText);
    }
}
