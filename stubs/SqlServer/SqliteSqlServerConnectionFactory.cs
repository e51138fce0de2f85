// Stand-in for Sitecore.ExpressMigration.Core.Database.SqlServer.SqlServerConnectionFactory (SQL Server):
// the connection string's database (Database= / Initial Catalog=) picks the SQLite file <name>.db in a folder.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using System.Data.SQLite;
  using System.IO;
  using Sitecore.ExpressMigration.Core.Database.SqlServer;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  /// Hands out <see cref="StandInConnection"/>s to SQLite files in place of SQL Server databases. A file that
  /// does not exist yet is created with the CMS tables (schema.sql).
  /// </summary>
  public class SqliteSqlServerConnectionFactory : ISqlServerConnectionFactory
  {
    private const string SchemaResource = "Sitecore.ExpressMigration.Stubs.SqlServer.schema.sql";

    private static readonly object FileLock = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="SqliteSqlServerConnectionFactory"/> class.
    /// </summary>
    /// <param name="databaseFolder">The folder of the database files; a relative one is taken from the program's folder.</param>
    public SqliteSqlServerConnectionFactory(string databaseFolder)
    {
      Assert.ArgumentNotNullOrEmpty(databaseFolder, nameof(databaseFolder));

      var folder = databaseFolder.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
      this.DatabaseFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
    }

    public string DatabaseFolder { get; }

    public IDbConnection CreateConnection(string connectionString)
    {
      Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

      var database = GetDatabaseName(connectionString);
      var file = this.GetDatabaseFile(database);
      this.EnsureDatabase(file);

      return new StandInConnection(connectionString, database, new SQLiteConnection(GetSqliteConnectionString(file)));
    }

    /// <summary>
    /// The file that stands in for the connection string's database.
    /// </summary>
    public string GetDatabaseFile(string database)
    {
      Assert.ArgumentNotNullOrEmpty(database, nameof(database));
      Assert.ArgumentCondition(database.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && database.Trim('.').Length > 0, nameof(database), "The database name cannot be a file name: " + database);

      return Path.Combine(this.DatabaseFolder, database + ".db");
    }

    /// <summary>
    /// Not available: the stand-in has no SQL Server. Only <c>SqlServerBulkInsert</c> calls it, which
    /// <see cref="SqliteBulkInsertFactory"/> replaces.
    /// </summary>
    public SqlCommand CreateSqlCommand(string cmdText, SqlConnection connection)
    {
      throw new NotSupportedException("The SQL Server stand-in has no SqlCommand; use SqliteBulkInsertFactory in place of RetryingSqlServerBulkInsertFactory.");
    }

    /// <summary>
    /// Not available: the stand-in has no SQL Server. Only <c>SqlServerBulkInsert</c> calls it, which
    /// <see cref="SqliteBulkInsertFactory"/> replaces.
    /// </summary>
    public SqlConnection CreateSqlConnection(string connectionString)
    {
      throw new NotSupportedException("The SQL Server stand-in has no SqlConnection; use SqliteBulkInsertFactory in place of RetryingSqlServerBulkInsertFactory.");
    }

    private static string GetDatabaseName(string connectionString)
    {
      string database;
      try
      {
        database = new SqlConnectionStringBuilder(connectionString).InitialCatalog;
      }
      catch (ArgumentException e)
      {
        throw new InvalidOperationException("Broken SQL Server connection string: " + e.Message, e);
      }

      Assert.IsNotNullOrEmpty(database, "The SQL Server stand-in needs the database in the connection string (Database= or Initial Catalog=).");
      return database;
    }

    private static string GetSqliteConnectionString(string file)
    {
      // GUIDs as text, as the local storage keeps them; WAL and a busy timeout for the parallel writers.
      return new SQLiteConnectionStringBuilder
             {
               DataSource = file,
               BinaryGUID = false,
               JournalMode = SQLiteJournalModeEnum.Wal,
               DefaultTimeout = 30,
               BusyTimeout = 30000
             }.ToString();
    }

    private static string ReadSchema()
    {
      using (var stream = typeof(SqliteSqlServerConnectionFactory).Assembly.GetManifestResourceStream(SchemaResource))
      {
        Assert.IsNotNull(stream, "The schema script is not embedded: " + SchemaResource);
        using (var reader = new StreamReader(stream))
        {
          return reader.ReadToEnd();
        }
      }
    }

    private void EnsureDatabase(string file)
    {
      if (File.Exists(file))
      {
        return;
      }

      lock (FileLock)
      {
        if (File.Exists(file))
        {
          return;
        }

        Directory.CreateDirectory(this.DatabaseFolder);
        var temporary = file + ".new";
        using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = temporary }.ToString()))
        {
          connection.Open();
          using (var command = connection.CreateCommand())
          {
            command.CommandText = ReadSchema();
            command.ExecuteNonQuery();
          }
        }

        // Moved into place only once complete, so no connection sees a file without tables.
        File.Move(temporary, file);
      }
    }
  }
}
