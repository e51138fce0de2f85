/*
 * Builds the project's SqlServerDataProviderFactory on a SqliteSqlServerConnectionFactory rooted
 * in a new temp folder per instance, so tests do not share database files. The constructor sets a
 * service-locator container with a discarding logger, only if none is set yet, under a lock. One
 * Retryer is shared by the query runner factory and the bulk-insert factory. Dispose deletes the
 * folder, and an IOException there does not fail the test.
 */
namespace Sitecore.ExpressMigration.Tests.SqlServerStub
{
  using System;
  using System.IO;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Database.SqlServer;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Helpers;
  using Sitecore.ExpressMigration.Stubs.SqlServer;

  /// <summary>
  /// The project's SqlServerDataProviderFactory over the SQL Server stand-in, in a fresh folder of database files.
  /// </summary>
  public sealed class StandInDatabase : IDisposable
  {
    /// <summary>
    /// The two strings use different keyword styles, Data Source/Initial Catalog and
    /// Server/Database; both must yield a catalog, e.g. Sitecore_master for the master file.
    /// </summary>
    public const string Core = "Data Source=(local);Initial Catalog=Sitecore_core;Integrated Security=True";

    public const string Master = "Server=(local);Database=Sitecore_master;User ID=sa;Password=x";

    /// <summary>
    /// Static, so instances built by tests in parallel check and set the shared container one at a
    /// time.
    /// </summary>
    private static readonly object ServiceLocatorLock = new object();

    public StandInDatabase()
    {
      lock (ServiceLocatorLock)
      {
        // SqlServerItemDataProvider takes its logger from the service locator.
        if (ServiceLocator.Container == null)
        {
          ServiceLocator.Container = new ConfiguredServiceLocator { Logger = new NullLogger() };
        }
      }

      // The "N" format gives 32 hex digits without hyphens, a unique folder name per instance.
      this.Folder = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));
      this.Connections = new SqliteSqlServerConnectionFactory(this.Folder);
      var retryer = new Retryer(0, 1, new NullLogger());
      this.Providers = new SqlServerDataProviderFactory(this.Connections, new RetryingDbQueryRunnerFactory(retryer), new SqliteBulkInsertFactory(this.Connections, retryer));
    }

    public string Folder { get; }

    public SqliteSqlServerConnectionFactory Connections { get; }

    public IDataProviderFactory Providers { get; }

    public void Dispose()
    {
      try
      {
        // Deletes recursively; a folder whose files cannot be removed is left behind instead of
        // failing the test.
        Directory.Delete(this.Folder, true);
      }
      catch (IOException)
      {
      }
    }

    /// <summary>
    /// Discards every message and reports no log file path.
    /// </summary>
    private sealed class NullLogger : ILogger
    {
      public string LogFilePath
      {
        get
        {
          return null;
        }
      }

      public void Debug(string message)
      {
      }

      public void Error(string message)
      {
      }

      public void Error(string message, Exception exception)
      {
      }

      public void Info(string message)
      {
      }

      public void Warn(string message)
      {
      }

      public void Warn(string message, Exception exception)
      {
      }
    }
  }
}
