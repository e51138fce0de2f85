/*
 * Compares two XML elements at several depths: attribute by attribute, inner text, the position
 * attribute alone, the element without its deep content (optionally checking text), or the whole
 * element.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IElementDifferenceResolver
    {
        IEnumerable<AttributeChange> CompareAttributes(XmlElement source, XmlElement comparison);

        bool CompareInnerText(XmlElement source, XmlElement comparison);

        AttributeChange ComparePositionAttribute(XmlElement source, XmlElement comparison);

        bool ElementsAreEqualExcludeDeep(XmlElement source, XmlElement comparison, bool checkInnerText);

        bool WholeElementsAreEqual(XmlElement source, XmlElement comparison);
    }
}
