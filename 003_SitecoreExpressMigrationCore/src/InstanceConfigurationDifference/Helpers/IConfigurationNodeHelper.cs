/*
 * Inspects configuration XML for patch and set constructs. It checks whether nodes are in the
 * patch or set namespace, splits an element's attributes into definition, setter and position
 * attributes, and finds inner patch elements, including patch deletes. IsPatchAttribute tests a
 * single named attribute on its owner element.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers
{
    public interface IConfigurationNodeHelper
    {
        bool ContainsInnerPatchDelete(XmlElement element);

        IEnumerable<XmlAttribute> GetDefinitionAttributes(XmlElement element);

        IEnumerable<XmlElement> GetInnerPatchAttributes(XmlElement element);

        XmlElement GetInnerPatchDelete(XmlElement element);

        IEnumerable<XmlElement> GetInnerPatchDeleteAttributes(XmlElement element);

        XmlAttribute GetPositionAttribute(XmlElement element);

        IEnumerable<XmlAttribute> GetSetterAttributes(XmlElement element);

        bool IsInPatchNamespace(XmlNode node);

        bool IsInSetNamespace(XmlNode node);

        bool IsPatchAttribute(XmlElement attributeOwner, string attributeName);
    }
}
