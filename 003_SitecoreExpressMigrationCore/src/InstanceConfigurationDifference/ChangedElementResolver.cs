/*
 * Walks two XML configuration documents and collects the elements that were added, modified or
 * deleted between them. The element resolver wraps each element in a container, and the
 * container's XPath is used to find the element's counterpart under the other root. The difference
 * resolver decides equality. The deleted pass runs over the comparison tree first, then the
 * added/modified pass runs over the document tree, and both append to one list. Children are
 * visited only when the container validates and the element is not wholly equal to its match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference {
    public class ChangedElementResolver : IChangedElementResolver {
        private readonly IElementResolver elementResolver;
        private readonly IElementDifferenceResolver elementDifferenceResolver;

        public ChangedElementResolver(IElementResolver elementResolver, IElementDifferenceResolver elementDifferenceResolver) {
            Assert.ArgumentNotNull(elementResolver, nameof(elementResolver));
            Assert.ArgumentNotNull(elementDifferenceResolver, nameof(elementDifferenceResolver));
            this.elementResolver = elementResolver;
            this.elementDifferenceResolver = elementDifferenceResolver;
        }

        /// <summary>
        /// Any namespaced element is skipped, whether it has a prefix or an unprefixed default
        /// namespace, so only elements with no namespace are compared. The children of a skipped
        /// element are never visited.
        /// </summary>
        private static bool SkipElement(XmlElement element) {
            if (!string.IsNullOrEmpty(element.Prefix)) {
                return true;
            }
            if (string.IsNullOrEmpty(element.Prefix) && !string.IsNullOrEmpty(element.NamespaceURI)) {
                return true;
            }
            return false;
        }

        public IReadOnlyCollection<ChangedElement> ResolveChangedElements(XmlDocument document, XmlDocument comparison) {
            Assert.ArgumentNotNull(document, nameof(document));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            var documentRoot = document.DocumentElement;
            Assert.IsNotNull(documentRoot, nameof(documentRoot));
            var comparisonRoot = comparison.DocumentElement;
            Assert.IsNotNull(comparisonRoot, nameof(comparisonRoot));
            var result = new List<ChangedElement>();
            // The list therefore holds all deletions before any additions or modifications.
            ProcessDeleted(comparisonRoot, documentRoot, result);
            ProcessAddedModified(documentRoot, comparisonRoot, result);
            return result;
        }

        private void ProcessAddedModified(XmlElement element, XmlElement comparisonRoot, List<ChangedElement> changedElements) {
            if (SkipElement(element)) {
                return;
            }
            // determine if element is validated
            var elementContainer = elementResolver.ResolveElementContainer(element);
            var elementContainerXPath = elementContainer.ResolveXpath(true);
            var elementContainerIsValid = elementContainer.Validate();
            // The `as` cast makes a match that is not an element count as absent.
            var comparisonMatch = comparisonRoot.SelectSingleNode(elementContainerXPath) as XmlElement;
            var hasComparisonMatch = comparisonMatch != null;
            if (!hasComparisonMatch) {
                // An added element is recorded once and its subtree is not walked, so its
                // descendants are not listed separately.
                changedElements.Add(new ChangedElement(elementContainer, ElementChangeType.Added, elementContainerIsValid));
                return;
            }
            if (elementDifferenceResolver.WholeElementsAreEqual(element, comparisonMatch)) {
                return;
            }
            // When this comparison finds no difference, the change lies only in descendants, so
            // nothing is recorded for the element itself but its children are still visited.
            if (!elementDifferenceResolver.ElementsAreEqualExcludeDeep(element, comparisonMatch, true)) {
                changedElements.Add(new ChangedElement(elementContainer, ElementChangeType.Modified, elementContainerIsValid,
                    comparisonMatch));
            }

            if (elementContainerIsValid) {
                ProcessChildren(element, comparisonRoot, changedElements, ProcessAddedModified);
            }
        }

        private void ProcessChildren(XmlElement element, XmlElement comparisonRoot, List<ChangedElement> changedElements, 
            Action<XmlElement, XmlElement, List<ChangedElement>> processElementAction) {
            foreach (XmlNode childNode in element.ChildNodes) {
                if (childNode.NodeType == XmlNodeType.Element) {
                    // Comments and text nodes are ignored. Each child is looked up from the same
                    // comparison root, not from its parent's match.
                    processElementAction.Invoke((XmlElement) childNode, comparisonRoot, changedElements);
                }
            }
        }

        private void ProcessDeleted(XmlElement element, XmlElement comparisonRoot, List<ChangedElement> changedElements) {
            if (SkipElement(element)) {
                return;
            }
            // determine if element is validated
            var elementContainer = elementResolver.ResolveElementContainer(element);
            var elementContainerXPath = elementContainer.ResolveXpath(true);
            var elementContainerIsValid = elementContainer.Validate();
            var match = comparisonRoot.SelectSingleNode(elementContainerXPath) as XmlElement;
            var hasComparisonMatch = match != null;
            if (hasComparisonMatch && elementDifferenceResolver.WholeElementsAreEqual(element, match)) {
                return;
            }
            // With no match and CanNotBeDeleted set, nothing is recorded, but a valid container
            // still descends so its descendants can be reported one by one.
            if (!hasComparisonMatch && !elementContainer.CanNotBeDeleted) {
                changedElements.Add(new ChangedElement(elementContainer, ElementChangeType.Deleted, elementContainerIsValid));
                return;
            }
            if (elementContainerIsValid) {
                ProcessChildren(element, comparisonRoot, changedElements, ProcessDeleted);
            }
        }
    }
}
