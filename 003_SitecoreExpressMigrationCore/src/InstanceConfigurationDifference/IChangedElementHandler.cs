/*
 * Writes changed elements into a result document. CreateResultDocument builds that document from
 * the source and comparison documents, and the Handle methods take it as the target for added,
 * deleted and modified elements. Only the modified case also receives the matching comparison
 * element.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IChangedElementHandler
    {
        XmlDocument CreateResultDocument(XmlDocument source, XmlDocument comparison);

        void HandleAddedElement(IElementContainer elementContainer, XmlDocument resultDocument);

        void HandleDeletedElement(IElementContainer elementContainer, XmlDocument resultDocument);

        void HandleModifiedElement(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument);
    }
}
