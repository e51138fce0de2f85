/*
 * Adds a localized warning when core or master database migration is selected but file migration
 * is not; in every other case it adds nothing.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Core.Pipelines;
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.GetAdditionalParameterWarnings
{
    [PipelineProcessor]
    public class AddFileSystemMigrationWarning : IPipelineProcessor<GetAdditionalParameterWarningsArgs>
    {
        [NotNull]
        private ILocalizationService LocalizationService { get; }

        public AddFileSystemMigrationWarning(
            [NotNull] ILocalizationService localizationService)
        {
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));

            LocalizationService = localizationService;
        }

        /// <summary>
        /// The parameterless form takes the localization service from ServiceLocator.
        /// </summary>
        public AddFileSystemMigrationWarning()
            :this(ServiceLocator.LocalizationService)
        {
        }

        public virtual void Process([NotNull] GetAdditionalParameterWarningsArgs args)
        {
            var parameters = args.Parameters;

            // GetValueOrNull with ?. and == true treats a missing parameter, or a null
            // IsSelectedMut value, as not selected. For example, core selected and master absent
            // gives true.
            var needInformAboutPossibleDataLoss = parameters.GetValueOrNull(KnownMigrationKeys.CoreDbMigration)?.IsSelectedMut.Value == true
                                        || parameters.GetValueOrNull(KnownMigrationKeys.MasterDbMigration)?.IsSelectedMut.Value == true;

            if (!needInformAboutPossibleDataLoss)
            {
                return;
            }

            // This is reached only when a database migration is selected. If the files parameter
            // is unselected or absent, the warning is added.
            var isFileSystemSelected = parameters.GetValueOrNull(KnownMigrationKeys.FilesMigration)?.IsSelectedMut.Value == true;

            if (!isFileSystemSelected)
            {
                args.AddMessage(LocalizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Warnings_FileSystemMissed"));
            }
        }
    }
}
