/*
 * Creates the metadata-backed providers that the comparison pipeline registers: item info per
 * database, key locations per key and root folder, and security data, all rooted at the extracted
 * metadata path.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Providers
{
    using Sitecore.ExpressMigration.Core.Files;
    using Sitecore.ExpressMigration.Core.ItemInfo;
    using Sitecore.ExpressMigration.Core.Security;

    public interface IMetadataProviderFactory
    {
        IItemInfoProvider GetItemInfoProvider(string metadataPath, string databaseName);

        IKeyLocationProvider GetLocationProvider(string metadataPath, string key, string rootFolder);

        IKeySecurityProvider GetSecurityProvider(string metadataPath);
    }
}
