/*
 * Extends comment injection with two operations on a result document: copying a node into it, with
 * or without children, and getting or creating the element definition for a container.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection
{
    public interface IXmlContentInjector : IXmlCommentInjector
    {
        XmlNode AddToResultDocument(XmlNode node, IElementContainer elementContainer, XmlDocument resultDocument, bool includeChild);

        XmlElement GetOrCreateElementDefinition(IElementContainer elementContainer, XmlDocument resultDocument);
    }
}
