/*
 * Wraps the static Sitecore.Diagnostics ConfigBuilder.Build call in an instance behind
 * IConfigurationBuilder, so callers can supply their own IFileSystem while the parameterless
 * constructor uses the real one.
 */
using System.IO.Abstractions;
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
    // 3.0.0
    public class ConfigurationBuilder : IConfigurationBuilder
    {
        protected readonly IFileSystem FileSystem;

        /// <summary>
        /// Defaults to System.IO.Abstractions' FileSystem, which maps onto the real disk.
        /// </summary>
        public ConfigurationBuilder() : this(new FileSystem())
        {

        }

        public ConfigurationBuilder(IFileSystem fileSystem)
        {
            Assert.ArgumentNotNull(fileSystem, "fileSystem");

            FileSystem = fileSystem;
        }

        public XmlDocument BuildConfiguration(string webConfigFilePath, bool buildWebConfigResult, bool normalizeOutput)
        {
            // Rejects a null or empty path before the builder is called.
            Assert.ArgumentNotNullOrEmpty(webConfigFilePath, "webConfigFilePath");
            
            // The stored file system is passed along with the path and both flags unchanged.
            return Sitecore.Diagnostics.ConfigBuilder.ConfigBuilder.Build(webConfigFilePath, buildWebConfigResult, normalizeOutput, FileSystem);
        }
    }
}
