// Stand-in for System.Data.SqlClient.SqlCommand: runs the command text on SQLite after TSqlRewriter has
// rewritten its T-SQL-only forms and matched its parameter references to the bound names case-insensitively.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Data.SQLite;
  using System.Linq;

  public class StandInCommand : DbCommand
  {
    private string commandText;

    private StandInConnection connection;

    private DbTransaction transaction;

    public StandInCommand(SQLiteCommand inner)
    {
      if (inner == null)
      {
        throw new ArgumentNullException(nameof(inner));
      }

      this.Inner = inner;
    }

    public SQLiteCommand Inner { get; }

    /// <summary>
    /// The text as the caller wrote it (T-SQL); the rewritten text goes to the inner command on execution.
    /// </summary>
    public override string CommandText
    {
      get
      {
        return this.commandText;
      }

      set
      {
        this.commandText = value;
      }
    }

    public override int CommandTimeout
    {
      get
      {
        return this.Inner.CommandTimeout;
      }

      set
      {
        this.Inner.CommandTimeout = value;
      }
    }

    public override CommandType CommandType
    {
      get
      {
        return this.Inner.CommandType;
      }

      set
      {
        // Only Text is taken, whereas SqlCommand also runs StoredProcedure commands.
        if (value != CommandType.Text)
        {
          throw new NotSupportedException("The SQL Server stand-in runs command text only.");
        }

        this.Inner.CommandType = value;
      }
    }

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource
    {
      get
      {
        return this.Inner.UpdatedRowSource;
      }

      set
      {
        this.Inner.UpdatedRowSource = value;
      }
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return this.connection;
      }

      set
      {
        var standIn = value as StandInConnection;
        if (value != null && standIn == null)
        {
          throw new ArgumentException("The SQL Server stand-in's commands run on its own connections.", nameof(value));
        }

        this.connection = standIn;
        this.Inner.Connection = standIn?.Inner;
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return this.Inner.Parameters;
      }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return this.transaction;
      }

      set
      {
        this.transaction = value;
        this.Inner.Transaction = (value as StandInTransaction)?.Inner ?? (SQLiteTransaction)value;
      }
    }

    public override void Cancel()
    {
      this.Inner.Cancel();
    }

    public override int ExecuteNonQuery()
    {
      return this.RunNonQuery(this.Plan());
    }

    public override object ExecuteScalar()
    {
      // Reads from the last step only, where SqlCommand gives the first column of the first row of
      // the first result set.
      var last = this.RunAllButLast(this.Plan());
      this.Inner.CommandText = last;
      return this.Inner.ExecuteScalar();
    }

    /// <summary>
    /// Does nothing in this stub, unlike SqlCommand, which has SQL Server prepare the command.
    /// </summary>
    public override void Prepare()
    {
    }

    protected override DbParameter CreateDbParameter()
    {
      return this.Inner.CreateParameter();
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      // Steps before the last run as non-queries, so their result sets are lost and an IF block
      // may not come last, whereas SqlCommand returns every statement's result sets in order.
      var last = this.RunAllButLast(this.Plan());
      this.Inner.CommandText = last;
      return this.Inner.ExecuteReader(behavior);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.Inner.Dispose();
      }

      base.Dispose(disposing);
    }

    private IReadOnlyList<SqlStep> Plan()
    {
      var names = this.Inner.Parameters.Cast<SQLiteParameter>().Select(p => p.ParameterName);
      return TSqlRewriter.Rewrite(this.commandText ?? string.Empty, names);
    }

    private int RunNonQuery(IEnumerable<SqlStep> steps)
    {
      var affected = 0;
      foreach (var step in steps)
      {
        if (!step.IsConditional)
        {
          this.Inner.CommandText = step.Sql;
          affected += Math.Max(0, this.Inner.ExecuteNonQuery());
          continue;
        }

        this.Inner.CommandText = step.Condition;
        if (Convert.ToInt64(this.Inner.ExecuteScalar()) != 0)
        {
          affected += this.RunNonQuery(step.Body);
        }
      }

      return affected;
    }

    /// <summary>
    /// Runs every step but the last, which must be plain SQL, and returns that one's text for a query.
    /// </summary>
    private string RunAllButLast(IReadOnlyList<SqlStep> steps)
    {
      if (steps.Count == 0)
      {
        throw new InvalidOperationException("The command text is empty.");
      }

      var last = steps[steps.Count - 1];
      if (last.IsConditional)
      {
        throw new NotSupportedException("The SQL Server stand-in cannot read results from an IF block.");
      }

      this.RunNonQuery(steps.Take(steps.Count - 1));
      return last.Sql;
    }
  }
}
