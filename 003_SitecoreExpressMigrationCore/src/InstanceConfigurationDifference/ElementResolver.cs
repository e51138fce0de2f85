using System.Collections.Generic;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;
using Sitecore.ExpressMigration.Core.Extensions;

using ConfigSectionMap =
    System.Collections.Generic.IReadOnlyCollection<
        System.Collections.Generic.KeyValuePair<Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections.IConfigSectionMatcher,
        Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections.ConfigSection>>;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Helper component for resolving element containers by xml-elements.
    /// </summary>
    public class ElementResolver : IElementResolver
    {
        /// <summary>
        /// Map for resolving configuration-sections for
        /// Xml-elements.
        /// </summary>
        private readonly ConfigSectionMap configSectionMap;

        /// <summary>
        /// Factory for creating instances of <see cref="IDiffGenerator"/>.
        /// </summary>
        private readonly IDifferenceGeneratorFactory differenceGeneratorFactory;

        /// <summary>
        /// Factory for creating instances of <see cref="IElementContainer"/>.
        /// </summary>
        private readonly IElementContainerFactory elementContainerFactory;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configSectionMapBuilder">Builder for config sections map.</param>
        /// <param name="configSections">Collection of configuration sections to build map for.</param>
        /// <param name="elementContainerFactory">Factory for creating instances of <see cref="IElementContainer"/>.</param>
        /// <param name="differenceGeneratorFactory">Factory for <see cref="IPatchGenerator"/> and <see cref="IDiffGenerator"/> instances.</param>
        public ElementResolver(
            IConfigSectionMapBuilder configSectionMapBuilder, 
            IEnumerable<ConfigSection> configSections,
            IElementContainerFactory elementContainerFactory, 
            IDifferenceGeneratorFactory differenceGeneratorFactory)
        {
            Assert.ArgumentNotNull(configSectionMapBuilder, "configSectionMapBuilder");
            Assert.ArgumentNotNull(configSections, "configSections");
            Assert.ArgumentNotNull(elementContainerFactory, "elementContainerFactory");
            Assert.ArgumentNotNull(differenceGeneratorFactory, "differenceGeneratorFactory");

            // The map is built once at construction; its order decides which section wins when
            // several matchers accept the same element.
            configSectionMap = configSectionMapBuilder.Build(configSections);
            this.elementContainerFactory = elementContainerFactory;
            this.differenceGeneratorFactory = differenceGeneratorFactory;
        }

        /// <summary>
        /// Resolves diff-generator to be used for differencing specified element.
        /// </summary>
        /// <param name="element">Element to get diff-generator for.</param>
        /// <returns>Diff-generator for specified element.</returns>
        public IDiffGenerator ResolveDiffGenerator(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            var configSection = ResolveConfigSection(element);
            // Elements outside every known section fall back to a freshly created generic diff
            // generator.
            return 
                configSection != null
                    ? configSection.DiffGenerator
                    : differenceGeneratorFactory.CreateDiffGenerator();
        }

        /// <summary>
        /// Resolves container element wrapping and providing
        /// additional information about this element.
        /// </summary>
        /// <param name="element">Element to resolve container for.</param>
        /// <returns>Container with additional information for wrapped element.</returns>
        public IElementContainer ResolveElementContainer(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            var configSection = ResolveConfigSection(element);

            // A known section yields a container that uses the section's attribute rules; anything
            // else gets the default container, which uses all element attributes.
            return 
                configSection == null
                    ? elementContainerFactory.CreateDefaultElementContainer(this, element)
                    : elementContainerFactory.CreateKnownElementContainer(this, element, configSection);
        }

        /// <summary>
        /// Resolves patch-generator to be used for creating "patch:" element
        /// for specified element.
        /// </summary>
        /// <param name="element">Element to get patch-generator for.</param>
        /// <returns>Patch-generator for specified element.</returns>
        public IPatchGenerator ResolvePatchGenerator(XmlElement element)
        {
            Assert.ArgumentNotNull(element, "element");

            var configSection = ResolveConfigSection(element);
            // As with diff generators, unmatched elements get a new generic patch generator from
            // the factory on each call.
            return 
                configSection != null
                    ? configSection.PatchGenerator
                    : differenceGeneratorFactory.CreatePatchGenerator();
        }

        /// <summary>
        /// Resolves configuration section element belongs to.
        /// </summary>
        /// <param name="element">Element to get configuration section for.</param>
        /// <returns>Configuration section that element belongs to, null if element is not known and does not fit any section.</returns>
        private ConfigSection ResolveConfigSection(XmlElement element)
        {
            // The first matching pair is returned, so earlier entries in the map take precedence
            // over later ones.
            foreach (var pair in configSectionMap)
            {
                var configSectionMatch = pair.Key;
                // Null keys or values in the map are treated as a broken invariant and fail here
                // instead of being skipped.
                Assert.IsNotNull(configSectionMatch, "configSectionMatch");

                var configSection = pair.Value;
                Assert.IsNotNull(configSection, "configSection");

                if (configSectionMatch.MatchConfigSection(element))
                {
                    return configSection;
                }
            }

            // Null signals an unknown element; callers choose a default component in that case.
            return null;
        }
    }
}
