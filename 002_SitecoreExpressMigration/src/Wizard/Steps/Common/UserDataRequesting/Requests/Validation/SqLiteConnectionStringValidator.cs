/*
 * Extends the base connection-string check with one SQLite command, run on the same connection
 * after the base validation returns.
 */
using System.Data;
using Sitecore.ExpressMigration.Core.Database;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public class SqLiteConnectionStringValidator : SqlConnectionStringValidator
  {
    public SqLiteConnectionStringValidator(IDbConnectionFactory connectionFactory, bool required, IRequestText errorText) : base(connectionFactory, required, errorText)
    {
    }

    protected override void ValidateConnection(IDbConnection connection)
    {
      base.ValidateConnection(connection);

      using (var command = connection.CreateCommand())
      {
        // Reading the schema version makes SQLite read the database file, and any exception it
        // throws propagates out of this override.
        command.CommandText = "pragma schema_version";
        command.ExecuteNonQuery();
      }
    }
  }
}
