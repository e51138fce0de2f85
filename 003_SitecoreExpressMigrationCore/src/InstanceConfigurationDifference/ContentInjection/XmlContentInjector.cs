using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection
{
    /// <summary>
    /// Represents an injector of xml content.
    /// </summary>
    public class XmlContentInjector : IXmlContentInjector, IXmlCommentInjector
    {
        #region Fields

        /// <summary>
        /// Prefix for comments injected by current injector.
        /// </summary>
        private readonly string hintPrefix;

        /// <summary>
        /// Helper for xml configuration nodes.
        /// </summary>
        private readonly IConfigurationNodeHelper nodeHelper;

        #endregion Fields 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlContentInjector"/> class.
        /// </summary>
        /// <param name="hintPrefix">Hint prefix for comments injected by current injector.</param>
        [ExcludeFromCodeCoverage]
        public XmlContentInjector(string hintPrefix)
            : this(hintPrefix, new ConfigurationNodeHelper())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlContentInjector"/> class.
        /// </summary>
        /// <param name="hintPrefix">Hint prefix for comments injected by current injector.</param>
        /// <param name="nodeHelper">Node helper.</param>
        public XmlContentInjector(string hintPrefix, IConfigurationNodeHelper nodeHelper)
        {
            // The prefix must not be empty; every injected comment starts with it, and the
            // duplicate check in AddUniqueCommentBeforeNode relies on it.
            Assert.ArgumentNotNullOrEmpty(hintPrefix, "hintPrefix");
            Assert.ArgumentNotNull(nodeHelper, "nodeHelper");

            this.hintPrefix = hintPrefix;
            this.nodeHelper = nodeHelper;
        }

        #endregion Constructors 

        #region Public methods

        /// <summary>
        /// Adds comment before <paramref name="target"/> node.
        /// </summary>
        /// <param name="comment">Comment text.</param>
        /// <param name="target">The node before which comment will be added.</param>
        public virtual void AddCommentBeforeNode(string comment, XmlNode target)
        {
            Assert.ArgumentNotNull(comment, "comment");
            Assert.ArgumentNotNull(target, "target");
            // An owner document is needed to create the comment node.
            Assert.ArgumentCondition(target.OwnerDocument != null, "target", "Owner document of target node is null.");

            var xmlComment = target.OwnerDocument.CreateComment(this.BuildCommentText(comment));
            var parent = target.ParentNode;
            // The target must already be in the tree; a detached node or the document root has no
            // parent to insert into.
            Assert.IsNotNull(parent, "Couldn't retrieve parent.");
            parent.InsertBefore(xmlComment, target);
        }

        /// <summary>
        /// Adds comment to <paramref name="target"/> element.
        /// </summary>
        /// <param name="comment">Comment text.</param>
        /// <param name="target">The element to which comment will be added.</param>
        public virtual void AddCommentToElement(string comment, XmlElement target)
        {
            Assert.ArgumentNotNull(comment, "comment");
            Assert.ArgumentNotNull(target, "target");
            Assert.ArgumentCondition(target.OwnerDocument != null, "target", "Owner document of target element is null.");

            var xmlComment = target.OwnerDocument.CreateComment(this.BuildCommentText(comment));
            target.AppendChild(xmlComment);
        }

        /// <summary>
        /// Adds <paramref name="node"/> to result document.
        /// </summary>
        /// <param name="node">The node to add.</param>
        /// <param name="elementContainer">Original element container related to <paramref name="node"/>.</param>
        /// <param name="resultDocument">The document to add node to.</param>
        /// <param name="deep">Indicate should be added node copied deeply or not.</param>
        /// <returns>Imported node on result document.</returns>
        public virtual XmlNode AddToResultDocument(XmlNode node, IElementContainer elementContainer, XmlDocument resultDocument, bool deep)
        {
            Assert.ArgumentNotNull(node, "node");
            Assert.ArgumentNotNull(elementContainer, "elementContainer");
            Assert.ArgumentNotNull(resultDocument, "resultDocument");

            // The node goes under its parent's definition, so the container must be able to
            // resolve a parent.
            var parentContainer = elementContainer.ResolveParentElementContainer();
            Assert.IsNotNull(parentContainer, "Couldn't resolve parent element to insert node.");

            var parent = this.GetOrCreateElementDefinition(parentContainer, resultDocument);

            // The node is normalized, which rewrites patch and set prefixes, before it is
            // appended; the returned node is the copy that lives in the result document.
            var normalized = this.NormalizeNode(node, resultDocument, deep);
            parent.AppendChild(normalized);
            return normalized;
        }

        /// <summary>
        /// Add unique comment before passed <paramref name="target"/>.
        /// </summary>
        /// <param name="comment">Text to add.</param>
        /// <param name="target">The node before which comment will be added.</param>
        public void AddUniqueCommentBeforeNode(string comment, XmlNode target)
        {
            Assert.ArgumentNotNullOrEmpty(comment, "comment");
            Assert.ArgumentNotNull(target, "target");

            // This keeps repeated calls from stacking the same hint before one node.
            if (!this.DoesCommentWithTextExistBeforeNode(target, comment))
            {
                this.AddCommentBeforeNode(comment, target);
            }
        }

        /// <summary>
        /// Get or create definition of element in <paramref name="resultDocument"/> related to <paramref name="elementContainer"/>.
        /// </summary>
        /// <param name="elementContainer">Element container related to element which definition will be retrieved.</param>
        /// <param name="resultDocument">The document which will contain resolved definition.</param>
        /// <returns>Retrieved or created element definition.</returns>
        public virtual XmlElement GetOrCreateElementDefinition(IElementContainer elementContainer, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(elementContainer, "elementContainer");
            Assert.ArgumentNotNull(resultDocument, "resultDocument");
            Assert.IsNotNull(resultDocument.DocumentElement, "resultDocument.DocumentElement");

            // The xpath is evaluated from the result root, so a definition added earlier is reused
            // rather than added again.
            var definitionXpath = elementContainer.ResolveXpath(true);
            var definition = resultDocument.DocumentElement.SelectSingleNode(definitionXpath);
            if (definition != null)
            {
                Assert.IsTrue(definition.NodeType == XmlNodeType.Element, "Found node is not xml element.");
                return (XmlElement)definition;
            }

            var parentContainer = elementContainer.ResolveParentElementContainer();
            Assert.IsNotNull(parentContainer, "Couldn't resolve parent element to insert node.");
            var parentXpath = parentContainer.ResolveXpath(true);
            // If the parent definition is missing too, it is created by recursion up the container
            // chain until an existing ancestor is found; this assumes the root resolves to an
            // existing node.
            var parent = resultDocument.DocumentElement.SelectSingleNode(parentXpath) ?? this.GetOrCreateElementDefinition(parentContainer, resultDocument);

            Assert.IsTrue(parent.NodeType == XmlNodeType.Element, "Found node is not xml element.");

            // The new definition is appended as the last child of its parent, so sibling order
            // follows the order of the calls.
            var parentDefinition = elementContainer.CreateDefinition(resultDocument);
            parent.AppendChild(parentDefinition);
            return parentDefinition;
        }

        #endregion Public methods 

        #region Private methods

        /// <summary>
        /// Builds text with comment values.
        /// </summary>
        /// <param name="comment">Comment text.</param>
        /// <returns>The result text of comment.</returns>
        private string BuildCommentText(string comment)
        {
            return this.hintPrefix + comment;
        }

        /// <summary>
        /// Copies attributes to normalized element from original one.
        /// </summary>
        /// <param name="normalized">The normalized xml element.</param>
        /// <param name="attributes">Original attributes.</param>
        /// <param name="resultDocument"><see cref="XmlDocument"/> to copy attributes to.</param>
        private void CopyAttributes(XmlElement normalized, XmlAttributeCollection attributes, XmlDocument resultDocument)
        {
            foreach (XmlAttribute originalAttribute in attributes)
            {
                // Patch-namespace attributes are tried first, then set-namespace ones; the first
                // one that handles an attribute wins, and anything else is imported as it is.
                if (this.NormalizeAttribute(normalized, originalAttribute, WellKnownConstants.PatchNamespace, WellKnownConstants.DefaultPatchNamespacePrefix, resultDocument))
                {
                    continue;
                }

                if (this.NormalizeAttribute(normalized, originalAttribute, WellKnownConstants.SetNamespace, WellKnownConstants.DefaultSetNamespacePrefix, resultDocument))
                {
                    continue;
                }

                var clonedAttribute = resultDocument.ImportNode(originalAttribute, true) as XmlAttribute;
                Assert.IsNotNull(clonedAttribute, "Couldn't import attribute.");
                normalized.Attributes.Append(clonedAttribute);
            }
        }

        /// <summary>
        /// Determines whether comments with text <paramref name="text"/> exist before xml node <paramref name="node"/>.
        /// </summary>
        /// <param name="node">Xml node to check.</param>
        /// <param name="text">Text to find from node.</param>
        /// <returns>True when comment with text <paramref name="text"/> exist before xml node <paramref name="node"/>. Otherwise - False.</returns>
        private bool DoesCommentWithTextExistBeforeNode(XmlNode node, string text)
        {
            var expectedComment = this.BuildCommentText(text);

            var navigator = node.CreateNavigator();
            // Only the unbroken run of comments right before the node is checked; the first
            // non-comment sibling ends the search with false.
            while (navigator.MoveToPrevious())
            {
                var comment = navigator.UnderlyingObject as XmlNode;
                if (comment == null || comment.NodeType != XmlNodeType.Comment)
                {
                    return false;
                }

                // The match ignores case and compares against the prefixed text, so only comments
                // from this injector with the same hint prefix count.
                if (comment.Value.Equals(expectedComment, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Normalize attribute of <paramref name="normalized"/> node from <paramref name="attribute"/> to have required namespace prefix.
        /// </summary>
        /// <param name="normalized">Normalized element of <paramref name="attribute"/>'s owner element.</param>
        /// <param name="attribute">The attribute to normalize.</param>
        /// <param name="requiredNamespace">Namespace of the <paramref name="attribute"/> to normalize.</param>
        /// <param name="requiredPrefix">Prefix which will be assigned to result attribute.</param>
        /// <param name="resultDocument">Result document.</param>
        /// <returns>True when <paramref name="attribute"/> namespace is equal to <paramref name="requiredNamespace"/>
        /// and its prefix differs from <paramref name="requiredPrefix"/>. Otherwise - False.</returns>
        private bool NormalizeAttribute(XmlElement normalized, XmlAttribute attribute, string requiredNamespace, string requiredPrefix, XmlDocument resultDocument)
        {
            // The attribute is rewritten only when the namespace matches and the prefix differs.
            // An attribute that already has the default prefix returns false and is then imported
            // as it is by the caller.
            if (attribute.NamespaceURI.EqualsOrdinal(requiredNamespace) && !attribute.Prefix.EqualsOrdinal(requiredPrefix))
            {
                // The attribute is rebuilt with the default prefix; only its value is carried
                // over.
                var normalizedPatchAttribute = resultDocument.CreateAttribute(requiredPrefix, attribute.LocalName, requiredNamespace);
                normalizedPatchAttribute.Value = attribute.Value;
                normalized.Attributes.Append(normalizedPatchAttribute);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Normalizes element.
        /// </summary>
        /// <param name="original">The original element to normalize.</param>
        /// <param name="resultDocument">The document to add node to.</param>
        /// <param name="deep">Indicate should be normalized element copied deeply or not.</param>
        /// <returns>Imported element on result document.</returns>
        private XmlElement NormalizeElement(XmlElement original, XmlDocument resultDocument, bool deep)
        {
            var normalized = resultDocument.CreateElement(original.Prefix, original.LocalName, original.NamespaceURI);
            this.CopyAttributes(normalized, original.Attributes, resultDocument);
            // Inner patch children are rebuilt before the other children are copied. The
            // patch-namespace skip below keeps them from being copied twice.
            this.NormalizeInnerPatchAttributes(normalized, this.nodeHelper.GetInnerPatchAttributes(original), resultDocument);
            this.NormalizeInnerPatchDeleteAttributes(normalized, this.nodeHelper.GetInnerPatchDeleteAttributes(original), resultDocument);
            this.NormalizeInnerDeletePatchElement(normalized, original, resultDocument);

            if (deep)
            {
                foreach (XmlNode child in original.ChildNodes)
                {
                    // Every patch-namespace child is skipped here, including ones not in the known
                    // lists, so those are dropped from the copy.
                    if (this.nodeHelper.IsInPatchNamespace(child))
                    {
                        continue;
                    }

                    normalized.AppendChild(this.NormalizeNode(child, resultDocument, true));
                }
            }

            return normalized;
        }

        /// <summary>
        /// Normalizes inner delete patch element of <paramref name="original"/> and adds it to <paramref name="normalized"/>.
        /// </summary>
        /// <param name="normalized">Result normalized element.</param>
        /// <param name="original">Original element.</param>
        /// <param name="resultDocument">The result document.</param>
        private void NormalizeInnerDeletePatchElement(XmlElement normalized, XmlElement original, XmlDocument resultDocument)
        {
            var originalDeleteElement = this.nodeHelper.GetInnerPatchDelete(original);
            if (originalDeleteElement == null)
            {
                return;
            }

            // A delete element that already has the default prefix is copied with its content;
            // otherwise only an empty element with the default prefix is created.
            if (originalDeleteElement.Prefix.EqualsOrdinal(WellKnownConstants.DefaultPatchNamespacePrefix))
            {
                var normalizedNode = resultDocument.ImportNode(originalDeleteElement, true);
                Assert.IsNotNull(normalizedNode, "Couldn't import inner 'delete patch' element.");
                normalized.AppendChild(normalizedNode);

                return;
            }

            var normalizedDelete = resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, originalDeleteElement.LocalName, WellKnownConstants.PatchNamespace);
            normalized.AppendChild(normalizedDelete);
        }

        /// <summary>
        /// Normalizes inner patch attributes from <paramref name="innerPatches"/> and adds them to <paramref name="normalized"/>.
        /// </summary>
        /// <param name="normalized">Result normalized element.</param>
        /// <param name="innerPatches">Original inner patch elements.</param>
        /// <param name="resultDocument">The result document.</param>
        private void NormalizeInnerPatchAttributes(XmlElement normalized, IEnumerable<XmlElement> innerPatches, XmlDocument resultDocument)
        {
            foreach (var innerPatch in innerPatches)
            {
                if (innerPatch.Prefix.EqualsOrdinal(WellKnownConstants.DefaultPatchNamespacePrefix))
                {
                    var normalizedNode = resultDocument.ImportNode(innerPatch, true);
                    Assert.IsNotNull(normalizedNode, "Couldn't import inner patch attribute element.");
                    normalized.AppendChild(normalizedNode);

                    continue;
                }

                var normalizedInnerPatch = resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, innerPatch.LocalName, WellKnownConstants.PatchNamespace);
                var attributeName = innerPatch.GetAttributeValueOrNull("name");
                Assert.IsNotNull(attributeName, "Couldn't retrieve name of patched attribute.");
                // The value comes from the value attribute, or from the element text when there is
                // no such attribute. For example, <x:attribute name="a">1</x:attribute> becomes
                // name="a" value="1".
                var attributeValue = innerPatch.GetAttributeValueOrNull("value") ?? innerPatch.InnerText;

                normalizedInnerPatch.SetAttribute("name", attributeName);
                normalizedInnerPatch.SetAttribute("value", attributeValue);
                normalized.AppendChild(normalizedInnerPatch);
            }
        }

        /// <summary>
        /// Normalizes inner patch delete attributes from <paramref name="innerPatches"/> and adds them to <paramref name="normalized"/>.
        /// </summary>
        /// <param name="normalized">Result normalized element.</param>
        /// <param name="innerPatches">Original inner patch elements.</param>
        /// <param name="resultDocument">The result document.</param>
        private void NormalizeInnerPatchDeleteAttributes(XmlElement normalized, IEnumerable<XmlElement> innerPatches, XmlDocument resultDocument)
        {
            foreach (var innerPatch in innerPatches)
            {
                if (innerPatch.Prefix.EqualsOrdinal(WellKnownConstants.DefaultPatchNamespacePrefix))
                {
                    var normalizedNode = resultDocument.ImportNode(innerPatch, true);
                    Assert.IsNotNull(normalizedNode, "Couldn't import inner patch delete attribute element.");
                    normalized.AppendChild(normalizedNode);

                    continue;
                }

                var normalizedInnerPatch = resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, innerPatch.LocalName, WellKnownConstants.PatchNamespace);
                var attributeName = innerPatch.GetAttributeValueOrNull("name");
                Assert.IsNotNull(attributeName, "Couldn't retrieve name of deleted attribute.");

                normalizedInnerPatch.SetAttribute("name", attributeName);
                normalized.AppendChild(normalizedInnerPatch);
            }
        }

        /// <summary>
        /// Normalizes node.
        /// </summary>
        /// <param name="original">The original node to normalize.</param>
        /// <param name="resultDocument">The result document.</param>
        /// <param name="deep">Indicate should be normalized node copied deeply or not.</param>
        /// <returns>Normalized node.</returns>
        private XmlNode NormalizeNode(XmlNode original, XmlDocument resultDocument, bool deep)
        {
            // Nodes that are not elements, such as text and comments, are imported unchanged; only
            // elements get their prefixes rewritten.
            if (original.NodeType != XmlNodeType.Element)
            {
                return resultDocument.ImportNode(original, deep);
            }

            return this.NormalizeElement((XmlElement)original, resultDocument, deep);
        }

        #endregion Private methods 
    }
}
