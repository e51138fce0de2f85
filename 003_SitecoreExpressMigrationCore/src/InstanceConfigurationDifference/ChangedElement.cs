/*
 * Immutable record of one difference between two configuration documents: the changed element's
 * container, the kind of change, whether that container validated, and, for modifications, the
 * matching element from the comparison document.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference {
    public class ChangedElement {
        public ElementChangeType ChangeType { get; }
        public XmlElement ComparisonMatch { get; }
        public IElementContainer ElementContainer { get; }
        public bool IsValid { get; }

        public ChangedElement(IElementContainer elementContainer, ElementChangeType changeType, bool isValid) : this(elementContainer, changeType, isValid, null) {
        }

        /// <summary>
        /// Only the container is required, and comparisonMatch stays null unless a caller supplies
        /// one.
        /// </summary>
        public ChangedElement(IElementContainer elementContainer, ElementChangeType changeType, bool isValid, XmlElement comparisonMatch) {
            Assert.ArgumentNotNull(elementContainer,nameof(elementContainer));
            ElementContainer = elementContainer;
            ChangeType = changeType;
            IsValid = isValid;
            ComparisonMatch = comparisonMatch;
        }
    }
}
