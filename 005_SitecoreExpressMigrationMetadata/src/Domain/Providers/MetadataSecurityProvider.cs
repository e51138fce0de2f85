/*
 * Serves a comparison instance's security data from files in the extracted metadata folder. Each
 * public getter names one section. Read turns that section name into a file name through the
 * security template and deserializes a list of the matching row type from that file.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Providers
{
    using System.Collections.Generic;

    using Infrastructure.Abstraction;

    using Sitecore.ExpressMigration.Core.Data.Security;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Extensions;
    using Sitecore.ExpressMigration.Core.Security;

    public class MetadataSecurityProvider : IKeySecurityProvider
    {
        private readonly string metadataPath;

        private readonly IMetadataSerializer serializer;

        public MetadataSecurityProvider(string metadataPath, IMetadataSerializer serializer)
        {
            // Empty paths are rejected up front, because every file name is appended to this
            // folder.
            Assert.ArgumentNotNullOrEmpty(metadataPath, "metadataPath");
            Assert.ArgumentNotNull(serializer, "serializer");

            this.metadataPath = metadataPath;
            this.serializer = serializer;
        }

        public List<AppRow> GetApplications()
        {
            return Read<AppRow>(FileNames.Apps);
        }

        public List<MembershipRowKey> GetMembershipKeys()
        {
            return Read<MembershipRowKey>(FileNames.Membership);
        }

        public List<ProfileRowKey> GetProfileKeys()
        {
            return Read<ProfileRowKey>(FileNames.Profiles);
        }

        public List<RoleRowKey> GetRoleKeys()
        {
            return Read<RoleRowKey>(FileNames.Roles);
        }

        public List<RoleInRoleRowKey> GetRolesInRolesKeys()
        {
            return Read<RoleInRoleRowKey>(FileNames.RolesInRoles);
        }

        public List<UserRowKey> GetUserKeys()
        {
            return Read<UserRowKey>(FileNames.Users);
        }

        /// <summary>
        /// The file is read and deserialized on every call, with no caching, so repeated calls pay
        /// that cost each time; the path is joined with a literal backslash.
        /// </summary>
        private List<T> Read<T>(string name)
        {
            string fileName = FileNames.SecurityTemplate.FormatWith(name);
            return serializer.ReadFromFile<List<T>>($"{metadataPath}\\{fileName}");
        }
    }
}
