/*
 * Builds the etalon instance group of the parameters step. It reads the migration's
 * EtalonInstanceInfo and makes three string input requests: the website folder, the core
 * connection string and the master connection string. Each request is prefilled with the stored
 * value and gets a validator and a setter that writes an accepted value back. The three requests
 * are then appended as one titled group to the pipeline result.
 */
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInputParameters
{
    using Sitecore.ExpressMigration.Core.Configuration;
    using Sitecore.ExpressMigration.Core.Data.Instance;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Globalization;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters;
    using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests;
    using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

    [PipelineProcessor]
    public class AddEtalonInstanceParameters : IPipelineProcessor<CreateInputParametersArgs>
    {
        [NotNull]
        protected ILocalizationService LocalizationService { get; }

        /// <summary>
        /// Uses the service locator's localization service, so the null check in the other
        /// constructor still applies to it.
        /// </summary>
        public AddEtalonInstanceParameters()
            : this(ServiceLocator.LocalizationService)
        {
        }

        public AddEtalonInstanceParameters([NotNull] ILocalizationService localizationService)
        {
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));

            this.LocalizationService = localizationService;
        }

        public virtual void Process([NotNull] CreateInputParametersArgs args)
        {
            // EtalonInstanceInfo must be set before this processor runs, because every request
            // below reads its current values.
            Assert.PipelineArgsMemberIsNotNull(args.Migration.EtalonInstanceInfo, nameof(args.Migration.EtalonInstanceInfo));

            InstanceInfo instInfo = args.Migration.EtalonInstanceInfo;

            // The setter writes to the migration handed to it, not to the instInfo captured here,
            // so exporting to another Migration instance updates that instance.
            StringInputParameterRequest webFolder = new StringInputParameterRequest(
                this.LocalizationService.TranslateByKey(args.TranslationKeyWebsiteFolderInput),
                instInfo.WebsiteFolder,
                (value, migration) => migration.EtalonInstanceInfo.WebsiteFolder = value,
                new WebsiteDirectoryValidator());
            // Both connection string validators are built with required set to true.
            StringInputParameterRequest coreDbConStr = new StringInputParameterRequest(
                this.LocalizationService.TranslateByKey(args.TranslationKeyCoreDbConnectionStringInput),
                instInfo.CoreConnectionString,
                (value, migration) => migration.EtalonInstanceInfo.CoreConnectionString = value,
                new SqlConnectionStringValidator(required: true));

            StringInputParameterRequest masterDbConStr = new StringInputParameterRequest(
                this.LocalizationService.TranslateByKey(args.TranslationKeyMasterDbConnectionStringInput),
                instInfo.MasterConnectionString,
                (value, migration) => migration.EtalonInstanceInfo.MasterConnectionString = value,
                new SqlConnectionStringValidator(required: true));

            // The order of the array sets the order of the inputs inside the group.
            GroupParametersRequest group = new GroupParametersRequest(
                this.LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Input_Caption_EtalonInstance"),
                new IUserInputRequest[] { webFolder, coreDbConStr, masterDbConStr });

            // Add appends, so groups added by earlier processors keep their places ahead of this
            // one.
            args.Result.Add(group);
        }
    }
}
