/*
 * Creates a bulk inserter bound to a single connection string.
 */
namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IBulkInsertFactory
  {
    IBulkInsert CreateBulkInsert(string connectionString);
  }
}
