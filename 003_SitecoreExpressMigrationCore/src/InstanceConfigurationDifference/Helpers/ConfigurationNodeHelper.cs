using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers
{
    /// <summary>
    /// Represents default configuration node helper.
    /// </summary>
    public class ConfigurationNodeHelper : IConfigurationNodeHelper
    {
        #region Public methods

        /// <summary>
        /// Check that <paramref name="element"/> has inner <c>Delete</c> element.
        /// </summary>
        /// <param name="element">Element to check.</param>
        /// <returns>True when <paramref name="element"/> has inner delete element. Otherwise - False.</returns>
        public bool ContainsInnerPatchDelete(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            return this.GetInnerPatchDelete(element) != null;
        }

        /// <summary>
        /// Retrieves the definition attributes of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve attributes from.</param>
        /// <returns>Definition attributes of provided element.</returns>
        public IEnumerable<XmlAttribute> GetDefinitionAttributes(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            // Definition attributes are the ones with no namespace; patch and set attributes are
            // left out because they carry a namespace.
            return this.GetElementAttributes(element).Where(a => string.IsNullOrEmpty(a.NamespaceURI));
        }

        /// <summary>
        /// Retrieves the inner patch attributes of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve inner attributes from.</param>
        /// <returns>Inner patch attributes of provided element.</returns>
        public IEnumerable<XmlElement> GetInnerPatchAttributes(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            // Only direct children in the patch namespace whose local name is in the known list
            // count; names are compared by case-sensitive ordinal.
            return this.GetChildElements(element).Where(n => this.IsInPatchNamespace(n) && WellKnownConstants.InnerPatchAttributeElementNames.Contains(n.LocalName, StringComparer.Ordinal));
        }

        /// <summary>
        /// Retrieves the inner delete patch element of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve inner elements from.</param>
        /// <returns>Inner delete patch element.</returns>
        public XmlElement GetInnerPatchDelete(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            // Only the first matching delete child is returned; null when there is none.
            return this.GetChildElements(element).FirstOrDefault(n => this.IsInPatchNamespace(n) && WellKnownConstants.InnerPatchDeleteElementNames.Contains(n.LocalName, StringComparer.Ordinal));
        }

        /// <summary>
        /// Retrieves the inner delete patch attributes of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve inner atributes from.</param>
        /// <returns>Inner delete patch attributes.</returns>
        public IEnumerable<XmlElement> GetInnerPatchDeleteAttributes(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            return this.GetChildElements(element).Where(n => this.IsInPatchNamespace(n) && WellKnownConstants.InnerPatchDeleteAttributeElementNames.Contains(n.LocalName, StringComparer.Ordinal));
        }

        /// <summary>
        /// Retrieves the position attribute of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve position attribute from.</param>
        /// <returns>Position attribute.</returns>
        public XmlAttribute GetPositionAttribute(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            // Only the first matching position attribute in the patch namespace is returned, or
            // null; names are compared by ordinal.
            return this.GetElementAttributes(element).FirstOrDefault(a => this.IsInPatchNamespace(a) && WellKnownConstants.PositionAttributeLocalNames.Contains(a.LocalName, StringComparer.Ordinal));
        }

        /// <summary>
        /// Retrieves the set attributes of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve set attributes from.</param>
        /// <returns>Set attributes of provided element.</returns>
        public IEnumerable<XmlAttribute> GetSetterAttributes(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            return this.GetElementAttributes(element).Where(this.IsInSetNamespace);
        }

        /// <summary>
        /// Check that <paramref name="node"/> is in patch namespace.
        /// </summary>
        /// <param name="node">Xml node to check.</param>
        /// <returns>True when node is in patch namespace. Otherwise - False.</returns>
        public bool IsInPatchNamespace(XmlNode node)
        {
            Assert.ArgumentNotNull(node, "node");

            // The namespace URI is compared exactly; the prefix is ignored, so any prefix bound to
            // the patch namespace matches.
            return node.NamespaceURI.EqualsOrdinal(WellKnownConstants.PatchNamespace);
        }

        /// <summary>
        /// Check that <paramref name="node"/> is in set namespace.
        /// </summary>
        /// <param name="node">Xml node to check.</param>
        /// <returns>True when node is in set namespace. Otherwise - False.</returns>
        public bool IsInSetNamespace(XmlNode node)
        {
            Assert.ArgumentNotNull(node, "node");

            return node.NamespaceURI.EqualsOrdinal(WellKnownConstants.SetNamespace);
        }

        /// <summary>
        /// Determines whether attribute with name <paramref name="attributeName"/> of <paramref name="attributeOwner"/> is marked as patch attribute.
        /// </summary>
        /// <param name="attributeOwner">Attribute owner element.</param>
        /// <param name="attributeName">The name of patch attribute.</param>
        /// <returns>True when attribute <paramref name="attributeName"/> of <paramref name="attributeOwner"/> is marked with patch element. Otherwise - False.</returns>
        public bool IsPatchAttribute(XmlElement attributeOwner, string attributeName)
        {
            Assert.ArgumentNotNull(attributeOwner, "attributeOwner");
            Assert.ArgumentNotNullOrEmpty(attributeName, "attributeName");

            // The attribute must exist on the owner; a missing attribute fails the assertion
            // instead of returning false.
            var target = attributeOwner.Attributes[attributeName];
            Assert.IsNotNull(target, "Couldn't load attribute from element.");

            // Attributes in the set namespace also count as patch attributes here.
            return this.IsInPatchNamespace(target) || this.IsInSetNamespace(target);
        }

        #endregion Public methods 

        #region Private methods 

        /// <summary>
        /// Retrieves all child elements of <paramref name="element"/>. Doesn't search for grandchild elements.
        /// </summary>
        /// <param name="element">Element to retrieve child elements from.</param>
        /// <returns>All child element of provided element.</returns>
        private IEnumerable<XmlElement> GetChildElements(XmlElement element)
        {
            // Only direct children of element type are taken; comments, text and grandchildren are
            // skipped. The result is copied to an array so later changes to the tree do not affect
            // it.
            return element.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element).Select(e => e as XmlElement).ToArray();
        }

        /// <summary>
        /// Retrieves all attributes of <paramref name="element"/>.
        /// </summary>
        /// <param name="element">Element to retrieve attributes from.</param>
        /// <returns>Attributes of element.</returns>
        private IEnumerable<XmlAttribute> GetElementAttributes(XmlElement element)
        {
            // The attributes are copied to an array, so the result stays stable if the element's
            // attributes change afterwards.
            return element.Attributes.Cast<XmlAttribute>().ToArray();
        }

        #endregion Private methods
    }
}
