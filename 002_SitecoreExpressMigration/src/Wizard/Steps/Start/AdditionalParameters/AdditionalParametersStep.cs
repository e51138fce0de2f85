/*
 * Runs a wizard step where the user changes additional migration parameters, and decides whether
 * those changes may be saved when the user leaves. On entry it builds a parameters manager through
 * Task.Run, keeps it in a property and passes its parameters to the UI builder to make the view.
 * On leaving, if anything changed, the move is stopped when no parameter is selected. Otherwise
 * warnings go into one confirmation prompt: a repopulation notice plus messages from the UI
 * pipeline. If population already ran, the migration is marked for repopulation, and then the
 * parameters are saved. The stored manager links entry to leaving and is cleared on cleanup, so
 * leaving depends on entry having run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.GetAdditionalParameterWarnings;
using Sitecore.ExpressMigration.Core.Population.Persistence;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    [UsedImplicitly]
    public class AdditionalParametersStep : WizardStepBase
    {
        [NotNull]
        private readonly ILocalizationService localizationService;

        [NotNull]
        private readonly ILogger logger;

        [NotNull]
        private readonly IPipelineService pipelineService;

        private const string LogTag = "AdditionalParameters step";

        /// <summary>
        /// Fills the UI builder and the persistent state factory with new default instances, and
        /// takes the localization, pipeline and logger services from the service locator.
        /// </summary>
        public AdditionalParametersStep([NotNull] string groupKey, [NotNull] MigrationConfiguration.IAdditionalParametersManagerFactory parametersManagerFactory)
            : this(groupKey, parametersManagerFactory, new AdditionalParametersStepUIBuilder(), new PopulationPersistentStateManagerFactory(), ServiceLocator.LocalizationService, ServiceLocator.PipelineService, ServiceLocator.Logger)
        {
        }

        public AdditionalParametersStep([NotNull] string groupKey,
                                        [NotNull] MigrationConfiguration.IAdditionalParametersManagerFactory parametersManagerFactory,
                                        [NotNull] IAdditionalParametersStepUIBuilder uiBuilder,
                                        [NotNull] IPopulationPersistentStateManagerFactory populationPersistentStateFactory,
                                        [NotNull] ILocalizationService localizationService,
                                        [NotNull] IPipelineService pipelineService,
                                        [NotNull] ILogger logger)
            : base("additional_parameters_step", groupKey)
        {
            Assert.ArgumentNotNull(parametersManagerFactory, "parametersManagerFactory");
            Assert.ArgumentNotNull(uiBuilder, "uiBuilder");
            Assert.ArgumentNotNull(populationPersistentStateFactory, "populationPersistentStateFactory");
            Assert.ArgumentNotNull(localizationService, "localizationService");
            Assert.ArgumentNotNull(pipelineService, "pipelineService");
            Assert.ArgumentNotNull(logger, "logger");

            ParametersManagerFactory = parametersManagerFactory;
            UIBuilder = uiBuilder;
            PopulationPersistentStateFactory = populationPersistentStateFactory;
            this.localizationService = localizationService;
            this.pipelineService = pipelineService;
            this.logger = logger;
        }

        public override string Caption
        {
            get { return localizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Caption"); }
        }

        public override string ShortDescription
        {
            get { return null; }
        }

        public override string Title
        {
            get { return localizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Title"); }
        }

        [NotNull]
        private MigrationConfiguration.IAdditionalParametersManagerFactory ParametersManagerFactory { get; }

        [NotNull]
        private IPopulationPersistentStateManagerFactory PopulationPersistentStateFactory { get; }

        [NotNull]
        private IAdditionalParametersStepUIBuilder UIBuilder { get; }

        /// <summary>
        /// Set on step entry and cleared on cleanup, so it is null outside that span;
        /// OnStepLeavingAsync reads it without a null check.
        /// </summary>
        [CanBeNull]
        private IAdditionalParametersManager ParametersManager { get; set; }

        public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
        {
            // The factory call runs through Task.Run, and the manager it returns is kept so that
            // leaving the step works on the same parameter models the view shows.
            var parametersMan = await Task.Run(() => ParametersManagerFactory.Create());
            ParametersManager = parametersMan;

            var parameters = parametersMan.AdditionalParameters;
            View.Value = UIBuilder.Create(parameters);
            return WizardStepEnterResult.EnterStep;
        }

        public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
        {
            var parametersMan = ParametersManager;
            // Unchanged parameters need no checks, prompt or save, so the step can be left at
            // once.
            if (!parametersMan.IsModified)
            {
                return true;
            }

            // At least one parameter must stay selected; if none is, an error popup is shown and
            // false cancels the move.
            if (!parametersMan.AdditionalParameters.Any(p => p.IsSelectedMut.Value))
            {
                this.WizardController.UserInteraction.ShowErrorPopup(Title, localizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Warnings_NoOptionSelected"), userCanDisableWizard: true);
                return false;
            }

            // An in-memory state for this migration tells whether population already ran; if it
            // has, changing the parameters means the data must be populated again.
            var persistentState = PopulationPersistentStateFactory.CreateInMemory(parametersMan.Migration);
            var needRepopulation = persistentState.WasAlreadyRun;

            string message = await GetConfirmationMessageAsync(needRepopulation, parametersMan.AdditionalParameters);
            // A null message means there were no warnings, so the change is saved without asking
            // the user.
            if (message != null)
            {
                var confirmed = WizardController.UserInteraction.Confirm(Title, message);
                // Confirm must answer true or false here; a null answer fails the assertion, and
                // false cancels the move before anything is changed.
                Assert.IsTrue(confirmed.HasValue, "Confirmation could not return null value.");
                if (confirmed == false)
                {
                    return false;
                }
            }

            // The repopulation flag is set only after the user confirms, so declining the prompt
            // leaves the persistent state as it was.
            if (needRepopulation)
            {
                persistentState.SetRePopulationRequired();
            }

            await Task.Run(() =>
                           {
                               parametersMan.Save();
                           });
            // Logged at warning level so the record shows both that the settings changed and
            // whether repopulation was queued.
            this.logger.WarnTagged(LogTag, $"User modified advanced settings. Re-population was queued: {needRepopulation}");
            return true;
        }

        protected override Task CleanupStepAsync()
        {
            // Drops the manager so the next entry gets a fresh one from the factory, not stale
            // edited models.
            ParametersManager = null;

            return base.CleanupStepAsync();
        }

        [NotNull]
        [ItemCanBeNull]
        [Pure]
        private async Task<string> GetConfirmationMessageAsync(bool repopulationRequired,
                                                               [NotNull] [ItemNotNull] IEnumerable<IAdditionalParameterModel> additionalParameters)
        {
            // Warnings keep their order: the repopulation notice first, then the messages gathered
            // by the pipeline.
            var warnings = new List<string>();

            if (repopulationRequired)
            {
                warnings.Add(localizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Warnings_RePopulationWillBeTriggered"));
            }

            // The args carry the parameter models into the UI pipeline through Task.Run, and their
            // Messages are read once it ends.
            var args = new GetAdditionalParameterWarningsArgs(additionalParameters);
            await Task.Run(() =>
                           {
                               this.pipelineService.RunUIPipeline().WizardStep.AdditionalParameters_GetWarnings(args);
                           });
            warnings.AddRange(args.Messages);

            // Null tells the caller that no confirmation is needed.
            if (warnings.Count == 0)
            {
                return null;
            }

            // With two warnings A and B, the text becomes A, a newline, then B, and that text is
            // placed into the localized message format.
            var warningMessage = string.Join(System.Environment.NewLine, warnings);
            return localizationService.TranslateByKey("Wizard_Steps_AdditionalParams_Warnings_MessageFormat").FormatWith(warningMessage);
        }
    }
}
