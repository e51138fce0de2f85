/*
 * Carries the migration through the input-parameters pipeline and collects, in Result, the groups
 * that processors build. The constructor checks that the migration is not null and sets Result to
 * an empty list. The translation keys are readonly instance fields that processors such as
 * AddEtalonInstanceParameters translate into input captions.
 */
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInputParameters
{
    using System.Collections.Generic;

    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters;

    public class CreateInputParametersArgs : PipelineArgs
    {
        /// <summary>
        /// Result has a setter, so a processor may replace the list rather than add to it.
        /// </summary>
        [NotNull]
        public List<GroupParametersRequest> Result { get; set; }

        [NotNull]
        public Migration Migration { get; }

        public readonly string TranslationKeyCoreDbConnectionStringInput = "Wizard_Steps_StartSpecifyParameters_Input_CoreConnectionString";

        public readonly string TranslationKeyMasterDbConnectionStringInput = "Wizard_Steps_StartSpecifyParameters_Input_MasterConnectionString";

        public readonly string TranslationKeyVersionInput = "Wizard_Steps_StartSpecifyParameters_Input_Version";

        public readonly string TranslationKeyWebsiteFolderInput = "Wizard_Steps_StartSpecifyParameters_Input_WebsiteFolder";

        public CreateInputParametersArgs([NotNull] Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));

            this.Migration = migration;

            this.Result = new List<GroupParametersRequest>();
        }
    }
}
