/*
 * Factory for the form-specific validators that PluginUIConfigurator attaches to the source
 * connection string. It creates the tuned SQLite validator and the switching validator that picks
 * between the SQLite and SQL Server checks by database type. One tuner instance is shared by every
 * SQLite validator this factory creates.
 */
using Sitecore.ExpressMigration.Core.Database.Sqlite;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wffm.UI
{
  public class WffmValidators : IWffmValidators
  {
    private ISqLiteConnectionStringTuner ConnectionStringTuner { get; }

    /// <summary>
    /// Uses the default tuner implementation when none is injected.
    /// </summary>
    public WffmValidators()
      : this(new SqLiteConnectionStringTuner())
    {
    }

    public WffmValidators(ISqLiteConnectionStringTuner connectionStringTuner)
    {
      Assert.ArgumentNotNull(connectionStringTuner, nameof(connectionStringTuner));

      ConnectionStringTuner = connectionStringTuner;
    }

    /// <summary>
    /// Each call builds a new validator with a new SqliteConnectionFactory, marks the value as
    /// required and uses the localized SQLite error text.
    /// </summary>
    public IRequestValidator CreateTunedSqLiteConnectionStringValidator(
      string dbRootFolder,
      ILocalizationService locService)
    {
      return new TunedSqLiteConnectionStringValidator(
        new SqliteConnectionFactory(),
        required: true,
        errorText: RequestText.Loc("Error_SqLiteConnectionStringWrong", locService),
        connectionStringTuner: ConnectionStringTuner,
        dbRootFolder: dbRootFolder);
    }

    /// <summary>
    /// A thin factory method, so callers can obtain the switching validator through the
    /// IWffmValidators interface.
    /// </summary>
    public IRequestValidator SwitchingConnectionStringValidator(
      IRequestValidator sqlServerValidator,
      IRequestValidator sqliteValidator,
      IRequestWithValue<DatabaseTypeOption> dbTypePicker)
    {
      return new SwitchingConnectionStringValidator(
        sqlServerValidator: sqlServerValidator,
        sqliteValidator: sqliteValidator,
        dbTypePicker: dbTypePicker);
    }
  }
}
