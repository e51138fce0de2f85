// Stand-in for Sitecore.ExpressMigration.Core.Database.SqlServer.SqlServerBulkInsert (SqlBulkCopy): writes the
// rows with parameterised INSERTs in one transaction, every public property into the column of the same name.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class SqliteBulkInsert : IBulkInsert
  {
    private readonly IDbConnectionFactory connectionFactory;

    private readonly string connectionString;

    public SqliteBulkInsert(string connectionString, IDbConnectionFactory connectionFactory)
    {
      Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));
      Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));

      this.connectionString = connectionString;
      this.connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Writes the rows into the table; all or none of them (one transaction).
    /// </summary>
    public void Write<T>(string destinationTableName, IEnumerable<T> rows)
    {
      Assert.ArgumentNotNullOrEmpty(destinationTableName, nameof(destinationTableName));
      Assert.ArgumentNotNull(rows, nameof(rows));

      var properties = TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>().ToList();
      Assert.IsTrue(properties.Count > 0, "The row type has no public properties: " + typeof(T).FullName);

      var sql = string.Format(
        "INSERT INTO [{0}] ({1}) VALUES ({2})",
        destinationTableName.Replace("]", "]]"),
        string.Join(", ", properties.Select(p => "[" + p.Name + "]")),
        string.Join(", ", properties.Select(p => "@" + p.Name)));

      using (var connection = this.connectionFactory.CreateConnection(this.connectionString))
      {
        connection.Open();
        using (var transaction = connection.BeginTransaction())
        using (var command = connection.CreateCommand())
        {
          command.Transaction = transaction;
          command.CommandText = sql;
          var parameters = properties.Select(
            p =>
              {
                var parameter = command.CreateParameter();
                parameter.ParameterName = p.Name;
                command.Parameters.Add(parameter);
                return parameter;
              }).ToList();

          foreach (var row in rows)
          {
            for (var i = 0; i < properties.Count; i++)
            {
              parameters[i].Value = ToDbValue(properties[i].GetValue(row));
            }

            command.ExecuteNonQuery();
          }

          transaction.Commit();
        }
      }
    }

    private static object ToDbValue(object value)
    {
      var id = value as ID;
      return id != null ? id.Guid : value ?? DBNull.Value;
    }
  }
}
