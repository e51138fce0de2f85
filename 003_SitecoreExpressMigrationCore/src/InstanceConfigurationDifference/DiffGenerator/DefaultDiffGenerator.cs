using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator
{
    /// <summary>
    /// Produces readable diff nodes rather than patches. Deleted elements become comments so they
    /// stay visible but inactive.
    /// </summary>
    public class DefaultDiffGenerator : IDiffGenerator
    {
        public virtual XmlNode GetAddedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            var elementCopy = (XmlElement)elementContainer.Element.CloneNode(true);
            return elementCopy;
        }

        public virtual XmlNode GetDeletedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.IsNotNull(elementContainer.Element.OwnerDocument, "elementContainer.Element.OwnerDocument");
            // Comment text cannot contain "--" or end with "-", so OuterXml holding such sequences
            // can cause an error when the comment is written.
            var comment = elementContainer.Element.OwnerDocument.CreateComment(elementContainer.Element.OuterXml);
            return comment;
        }

        public virtual XmlNode GetModifiedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            // A shallow clone keeps only attributes; child elements are left out and the text
            // value is re-added alone.
            var elementDefinition = (XmlElement)elementContainer.Element.CloneNode(false);
            var textValue = elementContainer.Element.GetNodeTextValueOrNull();
            if (string.IsNullOrEmpty(textValue))
            {
                return elementDefinition;
            }

            Assert.IsNotNull(elementContainer.Element.OwnerDocument, "elementContainer.Element.OwnerDocument");
            var textValueNode = elementContainer.Element.OwnerDocument.CreateTextNode(textValue);
            Assert.IsNotNull(textValueNode, nameof(textValueNode));
            elementDefinition.AppendChild(textValueNode);
            return elementDefinition;
        }
    }
}
