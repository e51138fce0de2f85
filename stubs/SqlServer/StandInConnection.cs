// Stand-in for System.Data.SqlClient.SqlConnection: a connection to the SQLite file that takes the place of
// one SQL Server database; its commands rewrite the T-SQL-only forms (see TSqlRewriter).
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Data.SQLite;

  public class StandInConnection : DbConnection
  {
    private readonly string connectionString;

    private readonly string database;

    public StandInConnection(string connectionString, string database, SQLiteConnection inner)
    {
      if (inner == null)
      {
        throw new ArgumentNullException(nameof(inner));
      }

      this.connectionString = connectionString;
      this.database = database;
      this.Inner = inner;
    }

    public SQLiteConnection Inner { get; }

    /// <summary>
    /// The SQL Server connection string it was made from.
    /// </summary>
    public override string ConnectionString
    {
      get
      {
        return this.connectionString;
      }

      // Setting throws here, unlike SqlConnection, which takes a new string while closed.
      set
      {
        throw new NotSupportedException("The SQL Server stand-in's connection string is set by its factory.");
      }
    }

    public override string Database
    {
      get
      {
        return this.database;
      }
    }

    public override string DataSource
    {
      get
      {
        // The SQLite file name, where SqlConnection gives the server name.
        return this.Inner.FileName;
      }
    }

    public override string ServerVersion
    {
      get
      {
        return this.Inner.ServerVersion;
      }
    }

    public override ConnectionState State
    {
      get
      {
        return this.Inner.State;
      }
    }

    public override void ChangeDatabase(string databaseName)
    {
      // Always throws, unlike SqlConnection, which switches the open connection to another
      // database.
      throw new NotSupportedException("The SQL Server stand-in opens one database file per connection.");
    }

    public override void Close()
    {
      this.Inner.Close();
    }

    public override void Open()
    {
      this.Inner.Open();
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return new StandInTransaction(this, this.Inner.BeginTransaction(isolationLevel));
    }

    protected override DbCommand CreateDbCommand()
    {
      return new StandInCommand(this.Inner.CreateCommand()) { Connection = this };
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.Inner.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
