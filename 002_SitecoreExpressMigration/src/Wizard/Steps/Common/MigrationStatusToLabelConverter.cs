/*
 * Turns a migration runner status into a localized label for WPF bindings. Convert maps each known
 * status to a fixed resource key and asks the localization service to translate that key. The
 * service is passed to the constructor, or taken from the service locator when XAML builds the
 * converter through the parameterless constructor. Conversion is one-way, and ConvertBack throws.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Runners;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
    public class MigrationStatusToLabelConverter : IValueConverter
    {
        #region Fields
        /// <summary>
        /// Translation source for every Convert call; the constructor asserts it is not null.
        /// </summary>
        private readonly ILocalizationService localizationService;
        #endregion

        #region Constructors
        /// <summary>
        /// Runtime wiring for XAML, which creates a converter only through a parameterless
        /// constructor.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public MigrationStatusToLabelConverter() : this(ServiceLocator.LocalizationService)
        {
        }

        public MigrationStatusToLabelConverter(ILocalizationService localizationService)
        {
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));
            this.localizationService = localizationService;
        }
        #endregion

        #region Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Assert.ArgumentNotNull(value, nameof(value));
            // This is an unboxing cast, so a boxed value of an unrelated type throws here before
            // the switch is reached.
            var migrationStatus = (MigrationRunnerStatus)value;
            string key;
            switch (migrationStatus)
            {
                case MigrationRunnerStatus.Queued:
                    key = "Wizard_Steps_Migration_Status_Queued";
                    break;
                case MigrationRunnerStatus.Paused:
                    key = "Wizard_Steps_Migration_Status_Paused";
                    break;
                case MigrationRunnerStatus.InProgress:
                    key = "Wizard_Steps_Migration_Status_InProgress";
                    break;
                case MigrationRunnerStatus.Finished:
                    key = "Wizard_Steps_Migration_Status_Finished";
                    break;
                case MigrationRunnerStatus.Failed:
                    key = "Wizard_Steps_Migration_Status_Failed";
                    break;
                case MigrationRunnerStatus.Skipped:
                    key = "Wizard_Steps_Migration_Status_Skipped";
                    break;
                case MigrationRunnerStatus.Disabled:
                    key = "Wizard_Steps_Migration_Status_Disabled";
                    break;
                // A status with no case of its own throws instead of showing a blank label, for
                // example a numeric value outside the listed members. A new enum member needs its
                // own case here.
                default:
                    throw new InvalidOperationException($"Unknown migration status: {migrationStatus}");
            }

            // Only the key is passed to the service; what is shown for a key with no translation
            // depends on the service.
            return this.localizationService.TranslateByKey(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        #endregion
    }
}
