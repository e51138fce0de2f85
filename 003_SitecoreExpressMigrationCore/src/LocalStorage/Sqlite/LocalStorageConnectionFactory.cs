/*
 * Adds connection string validation to the SQLite connection factory: a string passes only if its
 * BinaryGUID reads false.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.Sqlite;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Data.SQLite;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
    public class LocalStorageConnectionFactory : SqliteConnectionFactory, IConnectionStringValidator
    {
        public void ValidateConnectionString(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            var builder = new SQLiteConnectionStringBuilder(connectionString);
		    bool binaryGuid = true;

		    // If reading BinaryGUID throws, the flag keeps its initial value of true and the
		    // string is rejected.
		    try
		    {
		        binaryGuid = builder.BinaryGUID;
		    } catch { }

            if (binaryGuid)
                throw new System.InvalidOperationException("Invalid connection string. BinaryGUID parameter should be 'false'.");
        }
    }
}
