/*
 * A SQLite connection string validator that passes the entered string and the database root folder
 * to a tuner and returns the tuner's result as the adjusted string. Everything else is inherited
 * from the base validator, which receives the connection factory, the required flag and the error
 * text. The root folder must be non-empty.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wffm.UI
{
  public class TunedSqLiteConnectionStringValidator : SqLiteConnectionStringValidator
  {
    private ISqLiteConnectionStringTuner ConnectionStringTuner { get; }
    private string DbRootFolder { get; }

    public TunedSqLiteConnectionStringValidator(
      IDbConnectionFactory connectionFactory,
      bool required,
      IRequestText errorText,
      ISqLiteConnectionStringTuner connectionStringTuner,
      string dbRootFolder)
      : base(connectionFactory, required, errorText)
    {
      Assert.ArgumentNotNull(connectionStringTuner, nameof(connectionStringTuner));
      Assert.ArgumentNotNullOrEmpty(dbRootFolder, nameof(dbRootFolder));

      ConnectionStringTuner = connectionStringTuner;
      DbRootFolder = dbRootFolder;
    }

    /// <summary>
    /// Returns the tuner's result for the entered value together with DbRootFolder, in place of the
    /// base adjustment.
    /// </summary>
    protected override string AdjustConnectionString(string value)
    {
      return ConnectionStringTuner.GetTunedConnectionString(value, DbRootFolder);
    }
  }
}
