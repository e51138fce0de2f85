/*
 * Normalises the Data Source of a SQLite connection string. Relative paths are anchored to
 * dbRootFolder, paths with two leading backslashes get two more, and FailIfMissing is switched on.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using System;
using System.IO;
using System.Linq;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public class SqLiteConnectionStringTuner : ISqLiteConnectionStringTuner
    {
        private IPathHelper PathHelper { get; }

        [ExcludeFromCodeCoverage]
        public SqLiteConnectionStringTuner() : this(new PathHelper())
        {
        }

        public SqLiteConnectionStringTuner(IPathHelper pathHelper)
        {
            Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

            PathHelper = pathHelper;
        }

        public string GetTunedConnectionString(string connectionString, string dbRootFolder)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

            // FailIfMissing makes opening fail when the file is absent, instead of creating a new
            // empty database. A null DataSource is treated as an empty path.
            var builder = new SQLiteConnectionStringBuilder(connectionString) { FailIfMissing = true };
            var path = builder.DataSource ?? string.Empty;
            if (!PathHelper.IsAbsolutePath(path))
            {
                // A rooted path that reaches this point loses its first character. Otherwise
                // Path.Combine would ignore dbRootFolder and return the path unchanged.
                if (Path.IsPathRooted(path))
                {
                    path = path.Substring(1);
                }

                // Example: "data\forms.db" with dbRootFolder "C:\site" becomes
                // "C:\site\data\forms.db".
                path = Path.GetFullPath(Path.Combine(dbRootFolder, path));
            }

            // Only a path starting with exactly two backslashes, such as
            // "\\server\share\forms.db", gets two more, giving four. A path with three or more is
            // left alone.
            if (path.TakeWhile(c => c == '\\').Count() == 2)
            {
                path = $"\\\\{path}";
            }

            builder.DataSource = path;
            return builder.ToString();
        }
    }
}
