/*
 * Metadata for a migration the user may disable, with a title from the localization service. The
 * key is read from the runner factory on each access, while the title is translated once in the
 * constructor and kept, so later changes in the service do not alter it.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    /// <summary>
    /// Wrapper for migrations with localizable title
    /// </summary>
    public class LocalizedMigrationMetadata : IMigrationMetadata
    {
        public bool CanBeDisabled => true;

        public string MigrationKey => MigrationRunnerFactory.MigrationKey;
        public IMigrationRunnerFactory MigrationRunnerFactory { get; }

        public string MigrationTitle { get; }

        /// <summary>
        /// This shorter form takes the localization service from ServiceLocator.
        /// </summary>
        public LocalizedMigrationMetadata(IMigrationRunnerFactory migrationRunnerFactory, string migrationTitleLocalizationKey)
            : this(migrationRunnerFactory, migrationTitleLocalizationKey, ServiceLocator.LocalizationService)
        {
        }

        public LocalizedMigrationMetadata(IMigrationRunnerFactory migrationRunnerFactory, string migrationTitleLocalizationKey, ILocalizationService locService)
        {
            Assert.ArgumentNotNull(migrationRunnerFactory, nameof(migrationRunnerFactory));
            // An empty localization key is rejected before any translation is attempted.
            Assert.ArgumentNotNullOrEmpty(migrationTitleLocalizationKey, nameof(migrationTitleLocalizationKey));
            Assert.ArgumentNotNull(locService, nameof(locService));

            MigrationRunnerFactory = migrationRunnerFactory;
            MigrationTitle = locService.TranslateByKey(migrationTitleLocalizationKey);
        }
    }
}
