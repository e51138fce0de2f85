using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Implementation for wrapping xml-elements which 
    /// are not matching any configuration section in 
    /// Web.config.
    /// </summary>
    public class DefaultElementContainer : IElementContainer
    {
        /// <summary>
        /// Helper for resolving node properties according
        /// patching-conventions.
        /// </summary>
        private readonly IConfigurationNodeHelper nodeHelper;

        /// <summary>
        /// Xpath referencing this elements location in it's 
        /// containing document.
        /// </summary>
        private string xpath;

        /// <summary>
        /// True, if this element can not be deleted while
        /// merging configuration files.
        /// False, if not.
        /// </summary>
        public virtual bool CanNotBeDeleted
        {
            get { return false; }
        }

        /// <summary>
        /// Wrapped xml-element.
        /// </summary>
        public XmlElement Element { get; }

        /// <summary>
        /// True, if changes in this element should be ignored when merging
        /// configuration files. False, if changes in this element are allowed.
        /// </summary>
        public virtual bool IgnoreElementChanges
        {
            get { return false; }
        }

        /// <summary>
        /// Component resolving element containers.
        /// </summary>
        protected IElementResolver ElementResolver { get; }

        /// <summary>
        /// Component for resolving selection criterias.
        /// </summary>
        protected IXpathBuilder XpathBuilder { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="elementResolver">Component resolving element containers.</param>
        /// <param name="element">Xml-element to be wrapped in container.</param>
        /// <param name="xpathBuilder">Component for resolving selection criterias.</param>
        public DefaultElementContainer(
            IElementResolver elementResolver, XmlElement element, IXpathBuilder xpathBuilder)
            : this(elementResolver, element, xpathBuilder, new ConfigurationNodeHelper())
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="elementResolver">Component resolving element containers.</param>
        /// <param name="element">Xml-element to be wrapped in container.</param>
        /// <param name="xpathBuilder">Component for resolving selection criterias.</param>
        /// <param name="nodeHelper">Helper for resolving node properties according to patching-conventions.</param>
        public DefaultElementContainer(
            IElementResolver elementResolver, 
            XmlElement element, 
            IXpathBuilder xpathBuilder,
            IConfigurationNodeHelper nodeHelper)
        {
            Assert.ArgumentNotNull(elementResolver, "elementResolver");
            Assert.ArgumentNotNull(element, "element");
            Assert.ArgumentNotNull(xpathBuilder, "xpathBuilder");
            Assert.ArgumentNotNull(nodeHelper, "nodeHelper");

            ElementResolver = elementResolver;
            Element = element;
            XpathBuilder = xpathBuilder;
            this.nodeHelper = nodeHelper;
        }

        /// <summary>
        /// Creates a definition node to be used by patch-file.
        /// </summary>
        /// <param name="ownerDocument">Document which is creating the node.</param>
        /// <returns>Element defining this element.</returns>
        public virtual XmlElement CreateDefinition(XmlDocument ownerDocument)
        {
            Assert.ArgumentNotNull(ownerDocument, "ownerDocument");

            // The copy keeps the source element's prefix and namespace so the definition matches
            // the same qualified name in the patch file.
            var result = ownerDocument.CreateElement(Element.Prefix, Element.LocalName, Element.NamespaceURI);

            // Attributes listed as unique but absent from the element are skipped, so the
            // definition carries only values that really exist.
            foreach (var attributeName in ResolveUniqueAttributes())
            {
                var attributeValue = Element.GetAttributeValueOrNull(attributeName);
                if (attributeValue == null)
                {
                    continue;
                }

                var attribute = ownerDocument.CreateAttribute(attributeName);
                attribute.Value = attributeValue;

                result.Attributes.Append(attribute);
            }

            return result;
        }

        /// <summary>
        /// Resolves xpath definition for current element.
        /// </summary>
        /// <param name="includeInnerText">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <returns>XPath-definition for this element.</returns>
        public virtual string ResolveDefinitionXpath(bool includeInnerText)
        {
            return
                XpathBuilder.BuildElementDefinitionXpath(
                    Element, ResolveUniqueAttributes(), includeInnerText, true);
        }

        /// <summary>
        /// Resolves containing xml-element, if any. Result is null for
        /// root-element.
        /// </summary>
        /// <returns>Containing xml-element, null if this is root-element.</returns>
        public virtual IElementContainer ResolveParentElementContainer()
        {
            // Parent resolution stops at the root so the recursion through ResolveXpath ends
            // there; the root yields null instead of a container for the document node.
            if (IsRootElement(Element))
            {
                return null;
            }

            var parent = Element.ParentNode;
            Assert.IsNotNull(parent, "parent");

            // The parent is resolved through the element resolver, so it may be wrapped as a known
            // or a default container depending on its own section.
            return ElementResolver.ResolveElementContainer((XmlElement) parent);
        }

        /// <summary>
        /// Resolves attributes which can be used for differencing
        /// elements and this nodes descendants.
        /// </summary>
        /// <returns>Attributes which can be used for comparison of elements.</returns>
        public virtual IEnumerable<string> ResolveUniqueAttributes()
        {
            // Namespace declarations and patch-convention attributes are filtered out, so they
            // never become selection criteria for matching elements.
            return Element.GetAttributeNames().Where(attr => !IsIgnoredAttribute(attr));
        }

        /// <summary>
        /// Resolves xpath, which can be used to address this element inside
        /// containing xml-document.
        /// </summary>
        /// <param name="includeTextSearchCriteria">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <returns>XPath-string to address this element.</returns>
        public virtual string ResolveXpath(bool includeTextSearchCriteria)
        {
            // The cached xpath is returned whatever includeTextSearchCriteria is passed, so the
            // first call decides whether text criteria are included for every later call.
            if (!string.IsNullOrEmpty(xpath))
            {
                return xpath;
            }

            var definitionXpath = 
                string.Format("/{0}", ResolveDefinitionXpath(includeTextSearchCriteria));

            // The root result is not cached, so it is rebuilt on each call.
            if (IsRootElement(Element))
            {
                return definitionXpath;
            }
            else
            {
                var parentContainer = ResolveParentElementContainer();
                Assert.IsNotNull(
                    parentContainer, 
                    "Parent element container for node that is not root of xml document cannot be null.");

                // Ancestors are always resolved with text criteria; for a parent at
                // "/configuration" and a definition "/setting[@name='x']" the result is
                // "/configuration/setting[@name='x']".
                return xpath = 
                    string.Format("{0}{1}", parentContainer.ResolveXpath(true), definitionXpath);
            }
        }

        /// <summary>
        /// Validates element.
        /// </summary>
        /// <returns>True, if element is valid. False, if not.</returns>
        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Checks if specified element is root of containing document.
        /// </summary>
        /// <param name="element">Element to check for being root element.</param>
        /// <returns>True, if this element is root. False, if not.</returns>
        protected bool IsRootElement(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            var parent = element.ParentNode;
            // A detached element with no parent is also treated as root, so its xpath becomes a
            // single absolute step.
            return parent == null || parent.NodeType == XmlNodeType.Document;
        }

        /// <summary>
        /// Check if attribute should be ignored in comparison.
        /// </summary>
        /// <param name="attributeName">Name of attribute.</param>
        /// <returns>True, if ignored. False, if not.</returns>
        protected bool IsIgnoredAttribute(string attributeName)
        {
            Assert.ArgumentNotNullOrEmpty(attributeName, "attributeName");

            // Exclude namespaces redefinition.
            if (attributeName.StartsWith("xmlns:"))
            {
                return true;
            }

            // Exclude attributes related to patching conventions.
            return nodeHelper.IsPatchAttribute(Element, attributeName);
        }
    }
}
