/*
 * Builds the metadata-backed providers and hands each one the single serializer this factory was
 * given. Every Get call validates its arguments and creates a new provider; nothing is cached
 * here. Two calls for the same database, or for the same key and root, therefore give separate
 * item info or location providers, and each loads its own copy of the metadata on first use.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;
using Sitecore.ExpressMigration.Metadata.Domain;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;

namespace Sitecore.ExpressMigration.Metadata.Domain.Providers
{
    public class MetadataProviderFactory : IMetadataProviderFactory
    {
        private readonly IMetadataSerializer metadataSerializer;

        public MetadataProviderFactory(IMetadataSerializer metadataSerializer)
        {
            Assert.ArgumentNotNull(metadataSerializer, nameof(metadataSerializer));

            this.metadataSerializer = metadataSerializer;
        }

        public IItemInfoProvider GetItemInfoProvider(string metadataPath, string databaseName)
        {
            Assert.ArgumentNotNullOrEmpty(metadataPath, nameof(metadataPath));
            Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));

            // One provider per database, reading the file named after that database in the
            // metadata folder.
            return new MetadataItemInfoProvider(metadataPath, databaseName, metadataSerializer);
        }

        public IKeyLocationProvider GetLocationProvider(string metadataPath, string key, string rootFolder)
        {
            Assert.ArgumentNotNullOrEmpty(key, nameof(key));
            Assert.ArgumentNotNullOrEmpty(metadataPath, nameof(metadataPath));
            Assert.ArgumentNotNullOrEmpty(rootFolder, nameof(rootFolder));

            // The root folder must lie under metadataPath for its prefix to be stripped into the
            // location's relative root.
            return new MetadataLocationProvider(metadataPath, key, rootFolder, metadataSerializer);
        }

        public IKeySecurityProvider GetSecurityProvider(string metadataPath)
        {
            Assert.ArgumentNotNullOrEmpty(metadataPath, nameof(metadataPath));

            // Receives only the metadata folder and the shared serializer.
            return new MetadataSecurityProvider(metadataPath, metadataSerializer);
        }
    }
}
