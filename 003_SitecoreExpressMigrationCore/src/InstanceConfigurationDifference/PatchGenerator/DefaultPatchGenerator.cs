/*
 * Builds Sitecore include-patch nodes for added, deleted and modified configuration elements,
 * writing into a result document. Added elements are imported whole. Deleted ones become a
 * definition with a patch:delete child, or a patch:instead attribute when they have text and share
 * their definition with siblings. Modified ones get patch:attribute and patch:deleteattribute
 * children, a changed text value, a position attribute and explanatory comments. A helper counts
 * same-definition siblings under the element's parent, and the result is used both to decide
 * uniqueness and to number duplicate added elements through a configurable attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers;

using Container = Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.IElementContainer;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator
{
    /// <summary>
    /// Members are virtual or protected so derived generators can change a single patch kind and
    /// still reuse the shared helpers and collaborators.
    /// </summary>
    public class DefaultPatchGenerator : IPatchGenerator
    {
        /// <summary>
        /// Convenience overload that supplies a new ConfigurationNodeHelper for locating position
        /// attributes and inner patch:delete elements.
        /// </summary>
        public DefaultPatchGenerator(
            IElementDifferenceResolver elementDifferenceResolver,
            IXmlCommentInjector commentInjector,
            string uniqueAttributeName) : this(elementDifferenceResolver, commentInjector, uniqueAttributeName, new ConfigurationNodeHelper())
        {
        }

        public DefaultPatchGenerator(
            IElementDifferenceResolver elementDifferenceResolver,
            IXmlCommentInjector commentInjector,
            string uniqueAttributeName,
            IConfigurationNodeHelper nodeHelper)
        {
            Assert.ArgumentNotNull(elementDifferenceResolver, nameof(elementDifferenceResolver));
            Assert.ArgumentNotNull(commentInjector, nameof(commentInjector));
            // The unique attribute name must be non-empty because it is written onto patches and
            // looked up on result elements to number duplicates.
            Assert.ArgumentNotNullOrEmpty(uniqueAttributeName, nameof(uniqueAttributeName));
            Assert.ArgumentNotNull(nodeHelper, nameof(nodeHelper));
            this.ElementDifference = elementDifferenceResolver;
            this.CommentInjector = commentInjector;
            this.UniqueAttributeName = uniqueAttributeName;
            this.NodeHelper = nodeHelper;
        }

        protected IXmlCommentInjector CommentInjector { get; }

        protected IElementDifferenceResolver ElementDifference { get; }

        protected IConfigurationNodeHelper NodeHelper { get; }

        protected string UniqueAttributeName { get; }

        /// <summary>
        /// The source instance configuration is only asserted non-null here; derived classes can
        /// use it to place the added element.
        /// </summary>
        public virtual XmlNode GetAddedElementPatch(Container elementContainer, XmlDocument resultDocument, Data.Instance.Configuration.IInstanceConfiguration sourceInstanceConfiguration)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            Assert.ArgumentNotNull(sourceInstanceConfiguration, nameof(sourceInstanceConfiguration));
            // ImportNode with deep set copies the element and its subtree into the result
            // document, so the patch can be appended there without changing the source.
            var patch = (XmlElement)resultDocument.ImportNode(elementContainer.Element, true);
            // A numbering attribute is needed only when the element has a text value and at least
            // one other element under its parent has the same definition; otherwise the copy
            // already identifies itself.
            if (string.IsNullOrEmpty(elementContainer.Element.GetNodeTextValueOrNull()) || this.IsElementDefinitionUnique(elementContainer))
            {
                return patch;
            }

            // Adds the numbering attribute to tell this element apart from same-definition
            // siblings already in the result document.
            this.AddParentScopeUniqueAttribute(elementContainer, patch, resultDocument);

            return patch;
        }

        public virtual XmlNode GetDeletedElementPatch(Container elementContainer, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            // CreateDefinition builds the element stub in the result document; the code below
            // either marks it with patch:instead or puts a patch:delete child in it.
            var patch = elementContainer.CreateDefinition(resultDocument);
            // A text-valued element that shares its definition with siblings cannot be told apart
            // by definition alone, so the definition XPath goes into patch:instead instead of a
            // plain delete.
            if (!string.IsNullOrEmpty(elementContainer.Element.GetNodeTextValueOrNull()) && !this.IsElementDefinitionUnique(elementContainer))
            {
                var instead = resultDocument.CreateAttribute(WellKnownConstants.DefaultPatchNamespacePrefix, "instead", WellKnownConstants.PatchNamespace);
                instead.Value = elementContainer.ResolveDefinitionXpath(true);
                patch.Attributes.Append(instead);
                return patch;
            }

            // Every other deleted element, whether unique or without a text value, gets an empty
            // patch:delete child inside its definition.
            patch.AppendChild(resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, "delete", WellKnownConstants.PatchNamespace));
            return patch;
        }

        public virtual XmlNode GetModifiedElementPatch(Container elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(comparisonMatch, nameof(comparisonMatch));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var patch = elementContainer.CreateDefinition(resultDocument);
            // The attribute changes are materialised once with ToArray before being turned into
            // patch children.
            var attributeChanges = this.ElementDifference.CompareAttributes(elementContainer.Element, comparisonMatch).ToArray();
            // Attribute change elements are appended first, then the text value, then any
            // comments, so the patch children keep that order.
            this.AddPatchAttributes(elementContainer, patch, attributeChanges);
            this.PatchElementValue(elementContainer, patch, comparisonMatch);
            // The position change is written as an attribute on the patch element itself, not as a
            // child.
            this.AddPositionAttributeChange(patch, elementContainer, comparisonMatch, resultDocument);
            this.AddChangedPatchDeleteComment(patch, elementContainer, comparisonMatch, resultDocument);
            return patch;
        }

        /// <summary>
        /// Compares the inner patch:delete of the element with that of its comparison match and
        /// records, as a comment, a delete that exists on only one side. If both sides have one, or
        /// neither does, nothing is added.
        /// </summary>
        private void AddChangedPatchDeleteComment(XmlElement patch, Container elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(comparisonMatch, nameof(comparisonMatch));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var patchDeleteInSource = this.NodeHelper.GetInnerPatchDelete(elementContainer.Element);
            var patchDeleteInTarget = this.NodeHelper.GetInnerPatchDelete(comparisonMatch);
            if (patchDeleteInSource != null && patchDeleteInTarget == null)
            {
                // The delete exists only on the element, so its tag is shown in the comment.
                this.CommentInjector.AddCommentToElement($"<{patchDeleteInSource.Name} />", patch);
            }

            if (patchDeleteInTarget != null && patchDeleteInSource == null)
            {
                // The delete exists only on the comparison match, so the comment says it has been
                // deleted.
                this.CommentInjector.AddCommentToElement($"<{patchDeleteInTarget.Name} /> has been deleted.", patch);
            }
        }

        private void AddParentScopeUniqueAttribute(Container elementContainer, XmlElement patch, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            // The numbering is counted against the result document, so it reflects duplicates
            // already written there.
            var repository = resultDocument.DocumentElement;
            Assert.IsNotNull(repository, "Root element is not expected to be null.");
            var uniqueAttributeValue = this.GenerateUniqueAttributeValue(elementContainer, repository);
            // Invariant culture keeps the number free of locale-specific formatting.
            patch.SetAttribute(this.UniqueAttributeName, uniqueAttributeValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Added and modified attributes both become patch:attribute children carrying name and
        /// value; deleted ones become patch:deleteattribute children carrying only the name. Any
        /// other change type falls through the switch and is skipped.
        /// </summary>
        private void AddPatchAttributes(Container elementContainer, XmlElement patch, IEnumerable<AttributeChange> attributeChanges)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(attributeChanges, nameof(attributeChanges));
            var resultDocument = patch.OwnerDocument;
            Assert.IsNotNull(resultDocument, nameof(resultDocument));
            foreach (var attributeChange in attributeChanges)
            {
                switch (attributeChange.ChangeType)
                {
                    case AttributeChangeType.Added:
                    case AttributeChangeType.Modified:
                        var attributePatch = resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, "attribute", WellKnownConstants.PatchNamespace);
                        attributePatch.SetAttribute("name", attributeChange.LocalName);
                        attributePatch.SetAttribute("value", attributeChange.Value);
                        patch.AppendChild(attributePatch);
                        break;
                    case AttributeChangeType.Deleted:
                        var deleteAttributePatch = resultDocument.CreateElement(WellKnownConstants.DefaultPatchNamespacePrefix, "deleteattribute", WellKnownConstants.PatchNamespace);
                        deleteAttributePatch.SetAttribute("name", attributeChange.LocalName);
                        patch.AppendChild(deleteAttributePatch);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the change of the position attribute between the element and its comparison match
        /// onto the patch.
        /// </summary>
        private void AddPositionAttributeChange(XmlElement patch, Container elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(comparisonMatch, nameof(comparisonMatch));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var positionChange = this.ElementDifference.ComparePositionAttribute(elementContainer.Element, comparisonMatch);
            // A null result means the position attribute did not change, so nothing is written.
            if (positionChange == null)
            {
                return;
            }

            if (positionChange.ChangeType == AttributeChangeType.Deleted)
            {
                // The attribute has been removed from the element, so its name is read from the
                // comparison match, which still has it.
                var deletedPositionAttribute = this.NodeHelper.GetPositionAttribute(comparisonMatch);
                Assert.IsNotNull(deletedPositionAttribute, nameof(deletedPositionAttribute));
                this.CommentInjector.AddCommentToElement($"'{deletedPositionAttribute.Name}' attribute has been deleted", patch);
                return;
            }

            // For an added or modified position, the attribute is created in the patch namespace
            // with the changed local name and value.
            var attribute = resultDocument.CreateAttribute(WellKnownConstants.DefaultPatchNamespacePrefix, positionChange.LocalName, WellKnownConstants.PatchNamespace);
            attribute.Value = positionChange.Value;
            patch.Attributes.Append(attribute);
        }

        /// <summary>
        /// Starts at 1 and adds one for each same-definition element in the repository that already
        /// carries the unique attribute. For example, two earlier duplicates numbered in the result
        /// document give 3, and a parent missing from the result document gives 1.
        /// </summary>
        private int GenerateUniqueAttributeValue(Container elementContainer, XmlElement repository)
        {
            var uniqueElements = this.GetElementsWithSameDefinition(elementContainer, repository);
            var counter = 1;
            foreach (var element in uniqueElements)
            {
                var uniqueAttribute = element.Attributes[this.UniqueAttributeName];
                if (uniqueAttribute != null)
                {
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// Returns the root element of the element's own document, which is used for the uniqueness
        /// check.
        /// </summary>
        private XmlElement GetElementRoot(XmlElement element)
        {
            var document = element.OwnerDocument;
            Assert.IsNotNull(document, nameof(document));
            return document.DocumentElement;
        }

        /// <summary>
        /// Finds every element with the same definition as the given one under the same parent,
        /// inside the given repository. If the parent path cannot be selected there, or the
        /// selection returns null, the result is empty.
        /// </summary>
        private IEnumerable<XmlElement> GetElementsWithSameDefinition(Container elementContainer, XmlElement repository)
        {
            var parentElementContainer = elementContainer.ResolveParentElementContainer();
            Assert.IsNotNull(parentElementContainer, "Impossible to resolve parent element container.");
            // The parent XPath is selected from the repository root, so it has to resolve in that
            // document and not only in the element's own one.
            var uniqueElementParentXpath = parentElementContainer.ResolveXpath(true);
            var uniqueElementParent = repository.SelectSingleNode(uniqueElementParentXpath);
            if (uniqueElementParent == null)
            {
                return Enumerable.Empty<XmlElement>();
            }

            Assert.IsTrue(uniqueElementParent.NodeType == XmlNodeType.Element, "Parent node is not xml element.");
            // The definition XPath is resolved with false and evaluated relative to the parent
            // found above.
            var uniqueElementXpath = elementContainer.ResolveDefinitionXpath(false);
            var uniqueElements = uniqueElementParent.SelectNodes(uniqueElementXpath);
            if (uniqueElements == null)
            {
                return Enumerable.Empty<XmlElement>();
            }

            // Only element nodes are kept, so text or comment nodes matched by the XPath are not
            // counted as duplicates.
            return uniqueElements.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element).Select(n => n as XmlElement);
        }

        /// <summary>
        /// Treats an element as unique when zero or one element with its definition exists under
        /// its parent in its own document; the element itself normally makes one.
        /// </summary>
        private bool IsElementDefinitionUnique(Container elementContainer)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            var repository = this.GetElementRoot(elementContainer.Element);
            Assert.IsNotNull(repository, nameof(repository));
            var uniqueElements = this.GetElementsWithSameDefinition(elementContainer, repository);
            return uniqueElements.Count() < 2;
        }

        private void PatchElementValue(Container elementContainer, XmlElement patch, XmlElement comparisonMatch)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(comparisonMatch, nameof(comparisonMatch));
            // When CompareInnerText returns true, the text value is not written.
            if (this.ElementDifference.CompareInnerText(elementContainer.Element, comparisonMatch))
            {
                return;
            }

            var textValue = elementContainer.Element.GetNodeTextValueOrNull();
            // An empty or null text value on the element adds no text node, so the patch does not
            // carry a cleared value.
            if (string.IsNullOrEmpty(textValue))
            {
                return;
            }

            Assert.IsNotNull(patch.OwnerDocument, "patch.OwnerDocument");
            var textValueNode = patch.OwnerDocument.CreateTextNode(textValue);
            patch.AppendChild(textValueNode);
        }
    }
}
