/*
 * Names of the files and folders that make up a metadata set. The templates carry a {0}
 * placeholder for string.Format. The location provider joins Files to the metadata folder to read
 * its dictionary, and a serializer may add an extension to these bare names.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain
{
    public static class FileNames
    {
        public static readonly string Apps = "apps";
        public static readonly string ArchiveTemplate = "Metadata {0}";
        public static readonly string ConfigAnalyzingFolder = "config";
        public static readonly string Configs = "configs";
        public static readonly string Files = "files";
        public static readonly string Membership = "membership";
        public static readonly string Metadata = "metadata";
        public static readonly string Profiles = "profiles";
        public static readonly string Roles = "roles";
        public static readonly string RolesInRoles = "roles.in.roles";
        public static readonly string RuleSpecificXpathsTemplate = "rule specific xpaths - {0}.txt";
        public static readonly string SecurityTemplate = "security.{0}";
        public static readonly string Users = "users";
    }
}
