/*
 * Validates a connection string with either the SQL Server or the SQLite validator. The choice
 * follows the value of a database type request, read anew on each validation, so changing the type
 * changes which rules apply. Visitors and compatibility checks go to both inner validators because
 * either may be the one in use later.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wffm.UI
{
  public class SwitchingConnectionStringValidator : IRequestValidator, IRequestVisitorAcceptor
  {
    public IRequestValidator SqliteValidator { get; }
    public IRequestValidator SqlServerValidator { get; }

    /// <summary>
    /// Read at validation time rather than at construction, so the check tracks the user's current
    /// selection.
    /// </summary>
    private IRequestWithValue<DatabaseTypeOption> DbTypePicker { get; }

    public SwitchingConnectionStringValidator(
      IRequestValidator sqlServerValidator,
      IRequestValidator sqliteValidator,
      IRequestWithValue<DatabaseTypeOption> dbTypePicker)
    {
      Assert.ArgumentNotNull(sqlServerValidator, nameof(sqlServerValidator));
      Assert.ArgumentNotNull(sqliteValidator, nameof(sqliteValidator));
      Assert.ArgumentNotNull(dbTypePicker, nameof(dbTypePicker));

      SqlServerValidator = sqlServerValidator;
      SqliteValidator = sqliteValidator;
      DbTypePicker = dbTypePicker;
    }

    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.AcceptVisitorIfSupports(SqlServerValidator);
      visitor.AcceptVisitorIfSupports(SqliteValidator);
    }

    /// <summary>
    /// The request must suit both validators, since the active one can change after this check.
    /// </summary>
    public void AssertRequestIsCompatible(IUserDataRequest request)
    {
      SqlServerValidator.AssertRequestIsCompatible(request);
      SqliteValidator.AssertRequestIsCompatible(request);
    }

    public ValidationResult ValidateRequest(IUserDataRequest request)
    {
      var dbType = DbTypePicker.GetValue();
      // With no type chosen the string is reported valid; requiring a choice is left to the type
      // request's own validator.
      if (dbType == null)
      {
        return ValidationResult.ValidResult;
      }

      switch (dbType.Type)
      {
        case DatabaseType.SqlServer:
          return SqlServerValidator.ValidateRequest(request);

        case DatabaseType.Sqlite:
          return SqliteValidator.ValidateRequest(request);

        default:
          // Reached only for a DatabaseType value other than the two handled cases.
          throw new System.InvalidOperationException($"Unknown option: {dbType.Type}");
      }
    }
  }
}
