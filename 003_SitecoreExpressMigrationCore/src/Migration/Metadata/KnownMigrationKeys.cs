/*
 * Fixed key strings for the standard migrations. These are expression-bodied getters, not
 * constants, so they return the same literal on every read but cannot be used as switch case
 * labels.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    /// <summary>
    /// Typical migration keys
    /// </summary>
    public static class KnownMigrationKeys
    {
        public static string ConfigurationMigration => "configuration";
        public static string CoreDbMigration => "database_core";
        public static string FilesMigration => "file_system";
        public static string MasterDbMigration => "database_master";
        public static string SecurityMigration => "security";
    }
}
