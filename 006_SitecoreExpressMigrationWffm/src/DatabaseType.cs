/*
 * Kinds of source database; the provider factory picks the source reader from this value.
 */
namespace Sitecore.ExpressMigration.Wffm
{
    public enum DatabaseType
    {
        SqlServer,
        Sqlite
    }
}
