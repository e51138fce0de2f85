using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    /// <summary>
    /// Represents default element container factory.
    /// </summary>
    public class ElementContainerFactory : IElementContainerFactory
    {
        #region Fields

        /// <summary>
        /// Build-in xpath builder.
        /// </summary>
        private readonly IXpathBuilder xpathBuilder;
        
        #endregion Fields 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementContainerFactory"/> class.
        /// </summary>
        /// <param name="xpathBuilder">Xpath builder for element containers.</param>
        public ElementContainerFactory(IXpathBuilder xpathBuilder)
        {
            // The one xpath builder is shared by every container this factory creates.
            Assert.ArgumentNotNull(xpathBuilder, "xpathBuilder");

            this.xpathBuilder = xpathBuilder;
        }

        #endregion Constructors 

        #region Public methods

        /// <summary>
        /// Creates default <see cref="IElementContainer"/>.
        /// </summary>
        /// <param name="elementResolver">Algorithm of element resolving.</param>
        /// <param name="element">Container owner.</param>
        /// <returns>Default <see cref="IElementContainer"/>.</returns>
        public IElementContainer CreateDefaultElementContainer(IElementResolver elementResolver, XmlElement element)
        {
            Assert.ArgumentNotNull(elementResolver, "elementResolver");
            Assert.ArgumentNotNull(element, "element");

            // Default containers have no config section; use CreateKnownElementContainer when the
            // section is known.
            return new DefaultElementContainer(elementResolver, element, this.xpathBuilder);
        }

        /// <summary>
        /// Creates known <see cref="IElementContainer"/>.
        /// </summary>
        /// <param name="elementResolver">Algorithm of element resolving.</param>
        /// <param name="element">Container owner.</param>
        /// <param name="configSection">Section where is <paramref name="element"/> located.</param>
        /// <returns>Known <see cref="IElementContainer"/>.</returns>
        public IElementContainer CreateKnownElementContainer(IElementResolver elementResolver, XmlElement element, ConfigSection configSection)
        {
            Assert.ArgumentNotNull(elementResolver, "elementResolver");
            Assert.ArgumentNotNull(element, "element");
            // A known container always needs its section, unlike a default container.
            Assert.ArgumentNotNull(configSection, "configSection");

            return new KnownElementContainer(elementResolver, element, configSection, this.xpathBuilder);
        }

        #endregion Public methods 
    }
}
