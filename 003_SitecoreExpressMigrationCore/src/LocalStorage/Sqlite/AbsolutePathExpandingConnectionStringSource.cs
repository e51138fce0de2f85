/*
 * Turns a SQLite connection string whose Data Source is relative into one that points under the
 * application's base directory. The work is done once in the constructor, and the result is
 * exposed as ConnectionString.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
    /// <summary>
    /// Connection string source that expands relative file paths as absolute
    /// </summary>
    public class AbsolutePathExpandingConnectionStringSource : IConnectionStringSource
    {
        public string ConnectionString { get; }

        public AbsolutePathExpandingConnectionStringSource(string connectionString)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));
            ConnectionString = GetExpandedConnectionString(connectionString);
        }

        private string GetExpandedConnectionString(string originalConnString)
        {
            try
            {
                var connBuilder = new SQLiteConnectionStringBuilder(originalConnString);
                var sourcePath = connBuilder.DataSource;

                // A rooted path returns the caller's string unchanged, not the builder's rebuilt
                // form.
                if (Path.IsPathRooted(sourcePath))
                {
                    return originalConnString;
                }

                // For example, Data Source=storage.db becomes the base directory joined with
                // storage.db.
                var absolutePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sourcePath);
                connBuilder.DataSource = absolutePath;

                return connBuilder.ToString();
            }
            catch (Exception ex)
            {
                // Any parse or path error is rethrown as InvalidOperationException, with the
                // original string in the message.
                throw new InvalidOperationException($"Broken SQLite connection string: {originalConnString}.", ex);
            }
        }
    }
}
