// Stand-in for System.Data.SqlClient.SqlTransaction: a SQLite transaction whose Connection is the stand-in
// connection, so that statements run through it (DbQueryRunner.ExecuteNested uses transaction.Connection) are
// rewritten as well.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Data.SQLite;

  public class StandInTransaction : DbTransaction
  {
    private readonly StandInConnection connection;

    public StandInTransaction(StandInConnection connection, SQLiteTransaction inner)
    {
      if (connection == null)
      {
        throw new ArgumentNullException(nameof(connection));
      }

      if (inner == null)
      {
        throw new ArgumentNullException(nameof(inner));
      }

      this.connection = connection;
      this.Inner = inner;
    }

    public SQLiteTransaction Inner { get; }

    public override IsolationLevel IsolationLevel
    {
      get
      {
        return this.Inner.IsolationLevel;
      }
    }

    protected override DbConnection DbConnection
    {
      get
      {
        // Stays set after Commit or Rollback, unlike SqlTransaction, whose Connection becomes null
        // once the transaction is done.
        return this.connection;
      }
    }

    public override void Commit()
    {
      this.Inner.Commit();
    }

    public override void Rollback()
    {
      this.Inner.Rollback();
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
