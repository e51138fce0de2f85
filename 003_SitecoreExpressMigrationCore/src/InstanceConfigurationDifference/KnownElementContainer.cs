using System;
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
    /// are identified as configuration sections 
    /// in Web.config.
    /// </summary>
    public class KnownElementContainer : DefaultElementContainer
    {
        /// <summary>
        /// Metadata for current element container.
        /// </summary>
        private readonly ConfigSection configSection;

        /// <summary>
        /// Helper for resolving node properties according
        /// patching-conventions.
        /// </summary>
        private readonly IConfigurationNodeHelper nodeHelper;

        /// <summary>
        /// True, if this element can not be deleted while
        /// merging configuration files.
        /// False, if not.
        /// </summary>
        public override bool CanNotBeDeleted
        {
            // Deletion protection comes from the matched section metadata rather than being fixed
            // to false as in the base class.
            get { return configSection.CanNotBeDeleted; }
        }

        /// <summary>
        /// True, if changes in this element should be ignored while
        /// merging configuration files. False, if changes are allowed.
        /// </summary>
        public override bool IgnoreElementChanges
        {
            get { return configSection.IgnoreElementChanges; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="elementResolver">Component resolving element containers.</param>
        /// <param name="element">Xml-element to be wrapped in container.</param>
        /// <param name="configSection">Metadata for specified element.</param>
        /// <param name="xpathBuilder">Component for resolving selection criterias.</param>
        public KnownElementContainer(
            IElementResolver elementResolver, 
            XmlElement element, 
            ConfigSection configSection,
            IXpathBuilder xpathBuilder)
            : this(elementResolver, element, configSection, xpathBuilder, new ConfigurationNodeHelper())
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="elementResolver">Component resolving element containers.</param>
        /// <param name="element">Xml-element to be wrapped in container.</param>
        /// <param name="configSection">Metadata for specified element.</param>
        /// <param name="xpathBuilder">Component for resolving selection criterias.</param>
        /// <param name="nodeHelper">Helper for resolving node properties according to patching-conventions.</param>
        public KnownElementContainer(
            IElementResolver elementResolver, 
            XmlElement element, 
            ConfigSection configSection, 
            IXpathBuilder xpathBuilder,
            IConfigurationNodeHelper nodeHelper)
            : base(elementResolver, element, xpathBuilder)
        {
            Assert.ArgumentNotNull(configSection, "configSection");
            Assert.ArgumentNotNull(nodeHelper, "nodeHelper");

            this.configSection = configSection;
            // This helper is kept separately from the base one because validation needs setter,
            // definition and inner patch attributes.
            this.nodeHelper = nodeHelper;
        }

        /// <summary>
        /// Resolves xpath definition for current element.
        /// </summary>
        /// <param name="includeInnerText">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <returns>XPath-definition for this element.</returns>
        public override string ResolveDefinitionXpath(bool includeInnerText)
        {
            // Passing false makes attributes that the section expects but the element lacks appear
            // as "[not(@name)]", so elements missing an identifying attribute are not confused
            // with ones that have it.
            return 
                XpathBuilder.BuildElementDefinitionXpath(
                    Element, ResolveUniqueAttributes(), includeInnerText, false);
        }

        /// <summary>
        /// Resolves attributes which can be used for differencing
        /// elements and this nodes descendants.
        /// </summary>
        /// <returns>Attributes which can be used for comparison of elements.</returns>
        public override IEnumerable<string> ResolveUniqueAttributes()
        {
            if (configSection.SkipAttributes)
            {
                // Config-file doesn't expect nor allow any attributes.
                return Enumerable.Empty<string>();
            }

            // Required attributes come first and duplicates are removed by ordinal comparison, so
            // an attribute listed as both required and optional yields one criterion.
            var result = 
                configSection
                    .RequiredAttributes
                    .Concat(configSection.OptionalAttributes)
                    .Distinct(StringComparer.Ordinal).ToList();

            // "ref" is added only for reference elements, letting them be told apart from the
            // definitions they point to.
            if (IsReference())
            {
                // Referenced nodes will copy other nodes
                // attributes definition.
                result.Add("ref");
            }

            return result;
        }

        /// <summary>
        /// Validates element.
        /// </summary>
        /// <returns>True, if element is valid. False, if not.</returns>
        public override bool Validate()
        {
            // Reference elements take their attributes from elsewhere, so required-attribute
            // checks would fail on them and are skipped.
            if (IsReference())
            {
                // Reference-nodes copies attributes value from
                // other element.
                return true;
            }
            
            var resultAttributes = GetResultAttributeNames();
            // Matching is ordinal and case-sensitive; an empty required list always validates.
            return configSection.RequiredAttributes.All(a => resultAttributes.Contains(a, StringComparer.Ordinal));
        }

        /// <summary>
        /// Gets resulting attributes of specified element.
        /// </summary>
        /// <returns>Attribute names for resulting element.</returns>
        protected IEnumerable<string> GetResultAttributeNames()
        {
            // An attribute counts as present if it is set directly, through a set-namespace
            // attribute, or by a nested patch attribute element.
            var result = new List<string>();

            // Get attributes defined by "patch:attribute" nodes.
            result.AddRange(GetPatchAttributeNames());

            // Get shared attribute definitions.
            result.AddRange(nodeHelper.GetSetterAttributes(Element).Select(a => a.LocalName));

            // Get default attribute definitions.
            result.AddRange(nodeHelper.GetDefinitionAttributes(Element).Select(a => a.LocalName));

            return result.Distinct(StringComparer.Ordinal);
        }

        /// <summary>
        /// Determines whether or not this element has "ref" attribute.
        /// </summary>
        /// <returns>True, if element has "ref" attribute. False, if not.</returns>
        protected bool IsReference()
        {
            return Element.ContainsAttribute("ref");
        }

        /// <summary>
        /// Gets names of attributes, defined for patching by "patch:attribute" nodes,
        /// of this element.
        /// </summary>
        /// <returns>Name of attributes defined by "patch:attribute" nodes.</returns>
        private IEnumerable<string> GetPatchAttributeNames()
        {
            // The "name" attribute of each inner patch element is read as the patched attribute's
            // name; the true flag is passed through to the extension as it stands.
            return
                nodeHelper.GetInnerPatchAttributes(Element)
                    .Select(a => a.GetAttributeValue("name", true));
        }
    }
}
