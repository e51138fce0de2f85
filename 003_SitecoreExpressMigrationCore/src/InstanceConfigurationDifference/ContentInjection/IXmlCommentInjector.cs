/*
 * Inserts XML comments either before a node or inside an element. AddUniqueCommentBeforeNode is
 * the variant for a comment that should appear only once before its target.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection
{
    public interface IXmlCommentInjector
    {
        void AddCommentBeforeNode(string comment, XmlNode target);

        void AddCommentToElement(string comment, XmlElement target);

        void AddUniqueCommentBeforeNode(string comment, XmlNode target);
    }
}
