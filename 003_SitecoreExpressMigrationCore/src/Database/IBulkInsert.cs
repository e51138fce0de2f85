/*
 * Writes rows of any type into the named destination table in bulk.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Database
{
  public interface IBulkInsert
  {
    void Write<T>(string destinationTableName, IEnumerable<T> rows);
  }
}
