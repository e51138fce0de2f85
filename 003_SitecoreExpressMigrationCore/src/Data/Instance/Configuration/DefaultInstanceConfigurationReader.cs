namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
    using System;
    using System.Linq;
    using System.Xml;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Files;

    /// <summary>
    /// The configuration as seen by the Sitecore runtime.
    /// </summary>
    public class DefaultInstanceConfigurationReader : IInstanceConfiguration
    {
        /// <summary>
        /// The location provider
        /// </summary>
        protected readonly IReadOnlyLocationProvider LocationProvider;

        /// <summary>
        /// The configuration
        /// </summary>
        protected XmlElement Configuration;

        /// <summary>
        /// The configuration builder
        /// </summary>
        private readonly IConfigurationBuilder configurationBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultInstanceConfigurationReader"/> class.
        /// </summary>
        /// <param name="locationProvider">The location provider.</param>
        /// <param name="configurationBuilder">The configuration builder.</param>
        public DefaultInstanceConfigurationReader(IReadOnlyLocationProvider locationProvider, IConfigurationBuilder configurationBuilder)
        {
            Assert.ArgumentNotNull(locationProvider, nameof(locationProvider));
            Assert.ArgumentNotNull(configurationBuilder, nameof(configurationBuilder));

            this.LocationProvider = locationProvider;
            this.configurationBuilder = configurationBuilder;
        }

        /// <summary>
        /// Retrieves a configuration node from the file based on the path given.
        /// </summary>
        /// <param name="xpath">The path from the root of the configuration to the node to retrieve.</param>
        /// <param name="assert">Whether to assert against the node not being empty.</param>
        /// <returns>
        /// The specified node or null if the node was not found and <paramref name="assert"/> is <c>false</c>.
        /// </returns>
        public virtual XmlNode GetConfigNode(string xpath, bool assert)
        {
            Assert.ArgumentNotNullOrEmpty(xpath, nameof(xpath));

            var node = this.GetConfiguration().SelectSingleNode(xpath);
            // With assert false a missing node is returned as null, and callers must handle that
            // themselves.
            if (assert)
            {
                Assert.IsNotNull(node, nameof(node));
            }

            return node;
        }

        /// <summary>
        /// Retrieves configuration nodes from the file based on an xpath path
        /// </summary>
        /// <param name="xpath">The xpath path to the nodes.</param>
        /// <returns>The nodes found.</returns>
        public virtual XmlNodeList GetConfigNodes(string xpath)
        {
            Assert.ArgumentNotNullOrEmpty(xpath, nameof(xpath));

            return this.GetConfiguration().SelectNodes(xpath);
        }

        /// <summary>
        /// Loads the Sitecore configuration file.
        /// Caches it for subsequent use.
        /// </summary>
        /// <returns>
        /// Returns <see cref="T:System.Xml.XmlDocument" /> instance containing Sitecore configuration settings.
        /// </returns>
        public virtual XmlElement GetConfiguration()
        {
            // The configuration is built once on first use and cached; later calls reuse the same
            // element even if the files change, and this check is not synchronized between
            // threads.
            if (this.Configuration == null)
            {
                var assembledConfiguration = this.configurationBuilder.BuildConfiguration(this.LocationProvider);
                Assert.IsNotNull(assembledConfiguration, nameof(assembledConfiguration));

                // Only the root element is kept, so every XPath passed to GetConfigNode and
                // GetConfigNodes is evaluated relative to that root.
                this.Configuration = assembledConfiguration.DocumentElement;
                Assert.IsNotNull(
                    this.Configuration,
                    string.Format("{0} != null - Document should not be null.", nameof(this.Configuration)));
            }

            return this.Configuration;
        }

        /// <summary>
        /// Gets the value attribute of the last setting found using the setting name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="assert">Whether to assert against the value not being empty.</param>
        /// <returns>The value attribute of the last setting found.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when the setting does not exist and <paramref name="assert"/> is <c>true</c>.</exception>
        public virtual string GetSetting(string name, bool assert)
        {
            Assert.ArgumentNotNullOrEmpty(name, nameof(name));

            // Sitecore only supports two levels of setting nodes: default and override
            // As such, we're always interested only in the last found Sitecore setting,
            // as Sitecore would use this one.
            var setting = this.GetConfigNodes(string.Format("settings/setting[@name='{0}']", name))?
                              .Cast<XmlElement>()
                              .LastOrDefault();

            // A missing setting returns null only when assert is false; otherwise the assertion
            // below throws with the setting name.
            if (setting == null)
            {
                Assert.IsTrue(
                    !assert,
                    n => string.Format("Unable to resolve setting. Setting name:{0}", n),
                    name);

                return null;
            }

            // A matching setting element without a value attribute always fails the assertion,
            // whatever assert is set to.
            var value = setting.Attributes["value"];
            Assert.IsNotNull(
                value,
                n => string.Format("Setting does not contain 'value' attribute. Setting name: {0}", n),
                name);

            return value.Value;
        }
    }
}
