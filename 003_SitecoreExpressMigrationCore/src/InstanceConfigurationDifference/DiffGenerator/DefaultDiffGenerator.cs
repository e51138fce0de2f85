/*
 * Turns one element into a diff node in one of three forms. An added element becomes a full deep
 * copy, a deleted one becomes an XML comment holding its markup, and a modified one becomes a
 * shallow copy with its attributes and text value. Each result is owned by the element's own
 * document and is returned unattached, for the caller to place.
 */
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator
{
    public class DefaultDiffGenerator : IDiffGenerator
    {
        public virtual XmlNode GetAddedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            // A deep clone copies attributes and all descendants, so the whole added subtree
            // appears in the diff.
            var elementCopy = (XmlElement)elementContainer.Element.CloneNode(true);
            return elementCopy;
        }

        public virtual XmlNode GetDeletedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.IsNotNull(elementContainer.Element.OwnerDocument, "elementContainer.Element.OwnerDocument");
            // Comment text cannot contain "--" or end with "-", so such sequences in OuterXml
            // are split with a space before the comment is created.
            var commentText = elementContainer.Element.OuterXml;
            // One Replace pass is not enough for runs of dashes: "---" becomes "- --" after the
            // first pass and "- - -" after the second, so the loop repeats until no pair is left.
            while (commentText.Contains("--"))
            {
                commentText = commentText.Replace("--", "- -");
            }

            if (commentText.EndsWith("-"))
            {
                commentText += " ";
            }

            var comment = elementContainer.Element.OwnerDocument.CreateComment(commentText);
            return comment;
        }

        public virtual XmlNode GetModifiedElementDiff(IElementContainer elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            // CloneNode(false) keeps the element name and attributes but drops every child, so
            // nested elements are not repeated; only the text value is put back below.
            var elementDefinition = (XmlElement)elementContainer.Element.CloneNode(false);
            var textValue = elementContainer.Element.GetNodeTextValueOrNull();
            // With no text value, the attribute-only copy is the whole diff.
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
