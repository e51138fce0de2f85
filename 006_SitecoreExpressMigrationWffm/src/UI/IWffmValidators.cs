/*
 * Creates validators for connection string requests. The SQLite one takes dbRootFolder, as the
 * tuner does. The switching one takes one validator per database kind, plus the request holding
 * the picked DatabaseTypeOption.
 */
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wffm.UI
{
    public interface IWffmValidators
    {
        IRequestValidator CreateTunedSqLiteConnectionStringValidator(
            string dbRootFolder,
            ILocalizationService locService);

        IRequestValidator SwitchingConnectionStringValidator(
            IRequestValidator sqlServerValidator,
            IRequestValidator sqliteValidator,
            IRequestWithValue<DatabaseTypeOption> dbTypePicker);
    }
}
