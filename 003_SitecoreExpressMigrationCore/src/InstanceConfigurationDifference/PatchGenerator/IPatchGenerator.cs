/*
 * Builds the patch node for an added, deleted or modified element into a result document. Added
 * elements also receive an instance configuration, and modified elements receive the matching
 * element from the comparison document.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator
{
    public interface IPatchGenerator
    {
        XmlNode GetAddedElementPatch(IElementContainer elementContainer, XmlDocument resultDocument, IInstanceConfiguration sourceConfiguration);

        XmlNode GetDeletedElementPatch(IElementContainer elementContainer, XmlDocument resultDocument);

        XmlNode GetModifiedElementPatch(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument);
    }
}
