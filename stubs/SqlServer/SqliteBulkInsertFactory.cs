// Stand-in for Sitecore.ExpressMigration.Core.Database.SqlServer.RetryingSqlServerBulkInsertFactory (SqlBulkCopy
// into SQL Server): makes SqliteBulkInsert writers on the stand-in's connections.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Helpers;

  public class SqliteBulkInsertFactory : IBulkInsertFactory
  {
    private readonly IDbConnectionFactory connectionFactory;

    private readonly IRetryer retryer;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqliteBulkInsertFactory"/> class whose writers do not retry.
    /// </summary>
    /// <param name="connectionFactory">The connection factory, normally a <see cref="SqliteSqlServerConnectionFactory"/>.</param>
    public SqliteBulkInsertFactory(IDbConnectionFactory connectionFactory)
    {
      Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));

      this.connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SqliteBulkInsertFactory"/> class whose writers retry as the
    /// SQL Server ones do.
    /// </summary>
    public SqliteBulkInsertFactory(IDbConnectionFactory connectionFactory, IRetryer retryer)
      : this(connectionFactory)
    {
      Assert.ArgumentNotNull(retryer, nameof(retryer));

      this.retryer = retryer;
    }

    public IBulkInsert CreateBulkInsert(string connectionString)
    {
      Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));

      var bulkInsert = new SqliteBulkInsert(connectionString, this.connectionFactory);
      return this.retryer == null ? (IBulkInsert)bulkInsert : new RetryingBulkInsert(bulkInsert, this.retryer);
    }
  }
}
