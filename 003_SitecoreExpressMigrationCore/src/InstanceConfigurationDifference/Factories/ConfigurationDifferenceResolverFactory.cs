using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    /// <summary>
    /// Represents default configuration difference resolver factory.
    /// </summary>
    public class ConfigurationDifferenceResolverFactory : IConfigurationDifferenceResolverFactory
    {
        #region Fields

        /// <summary>
        /// Operation of resolving of instance configuration changed elements.
        /// </summary>
        private readonly IChangedElementResolver changedElementResolver;

        /// <summary>
        /// Operation of injecting xml content to <see cref="System.Xml.XmlDocument"/>.
        /// </summary>
        private readonly IXmlContentInjector contentInjector;

        /// <summary>
        /// Algorithm to resolve matched element.
        /// </summary>
        private readonly IElementResolver elementResolver;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDifferenceResolverFactory"/> class.
        /// </summary>
        /// <param name="elementResolver">Algorithm to resolve matched element.</param>
        /// <param name="changedElementResolver">Operation of resolving of instance configuration changed elements.</param>
        /// <param name="contentInjector">Operation of injecting xml content to <see cref="System.Xml.XmlDocument"/>.</param>
        public ConfigurationDifferenceResolverFactory(IElementResolver elementResolver, IChangedElementResolver changedElementResolver, IXmlContentInjector contentInjector)
        {
            Assert.ArgumentNotNull(elementResolver, "elementResolver");
            Assert.ArgumentNotNull(changedElementResolver, "changedElementResolver");
            Assert.ArgumentNotNull(contentInjector, "contentInjector");

            this.elementResolver = elementResolver;
            this.changedElementResolver = changedElementResolver;
            this.contentInjector = contentInjector;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Creates <see cref="IConfigurationDifferenceResolver"/> for resolving difference between two instance configurations (for example, local and remote instances).
        /// </summary>
        /// <returns><see cref="IConfigurationDifferenceResolver"/> instance.</returns>
        public virtual IConfigurationDifferenceResolver CreateDifferenceResolver()
        {
            // The diff handler needs only the element resolver and injector; it does not depend on
            // an instance configuration.
            return this.CreateResolver(new GenerateDiffChangedElementHandler(this.elementResolver, this.contentInjector));
        }

        /// <summary>
        /// Creates <see cref="IConfigurationDifferenceResolver"/> for resolving patch configuration between two instance configurations (for example, file system instance and master).
        /// </summary>
        /// <param name="instanceConfiguration"><see cref="IInstanceConfiguration"/> instance (the master).</param>
        /// <returns><see cref="IConfigurationDifferenceResolver"/> instance.</returns>
        public virtual IConfigurationDifferenceResolver CreatePatchResolver(IInstanceConfiguration instanceConfiguration)
        {
            Assert.ArgumentNotNull(instanceConfiguration, "instanceConfiguration");

            // A patch is built against a given configuration, so each call creates a new handler
            // bound to that configuration.
            return this.CreateResolver(new GeneratePatchChangedElementHandler(this.elementResolver, this.contentInjector, instanceConfiguration));
        }

        #endregion Public methods 

        #region Protected methods

        /// <summary>
        /// Creates <see cref="IConfigurationDifferenceResolver"/>.
        /// </summary>
        /// <param name="changedElementHandler">Instance of <see cref="IChangedElementHandler"/> to resolve difference.</param>
        /// <returns><see cref="IConfigurationDifferenceResolver"/> instance.</returns>
        protected IConfigurationDifferenceResolver CreateResolver(IChangedElementHandler changedElementHandler)
        {
            Assert.ArgumentNotNull(changedElementHandler, "changedElementHandler");

            // The changed-element resolver and the injector are shared; only the handler differs
            // between diff and patch resolvers.
            return new ConfigurationDifferenceResolver(this.changedElementResolver, changedElementHandler, this.contentInjector);
        }

        #endregion Protected methods 
    }
}
