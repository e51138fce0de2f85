/*
 * Rewrites a SQLite connection string so that a relative file path resolves under dbRootFolder.
 */
namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface ISqLiteConnectionStringTuner
    {
        string GetTunedConnectionString(string connectionString, string dbRootFolder);
    }
}
