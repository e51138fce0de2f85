/*
 * Runs the wizard step that asks for the basic migration parameters. On entry it loads the stored
 * migration, runs the UI pipeline to build a root user data request for it, prepares that request
 * for display and hands it to the UI builder to produce the step's view. On leaving it saves the
 * user's session into the request, stops the move if that fails, and otherwise writes the
 * migration back to storage. The migration and request are held from entry until cleanup, so a
 * step entry expects the previous visit's cleanup to have run.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.BasicParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Threading.Tasks;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Sitecore.ExpressMigration.Pipelines;
  using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters;
  using Sitecore.ExpressMigration.Wizard.Steps.Common;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

  public class BasicParametersStep : WizardStepBase
  {
    #region Fields

    private readonly ILocalizationService locService;
    #endregion

    public override string Caption => this.locService.TranslateByKey("Wizard_Steps_BasicParameters_Caption");

    public override string ShortDescription => null;

    public override string Title => this.locService.TranslateByKey("Wizard_Steps_BasicParameters_Title");

    #region Properties

    private IUserDataRequest CurrentRootUserRequest { get; set; }

    private Migration Migration { get; set; }

    private IBackgroundMigrationStorage MigrationStorage { get; }

    private IPipelineService PipelineService { get; }

    private IUserRequestSessionHelper RequestSessionHelper { get; }

    private IBasicParametersStepUIBuilder UIBuilder { get; }

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Default wiring: creates the real UI builder, session helper and background storage, and
    /// takes the localization and pipeline services from the service locator. The other constructor
    /// accepts every dependency explicitly, so any of them can be replaced.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public BasicParametersStep([NotNull] string groupKey) :
      this(
        groupKey, 
        new BasicParametersStepUIBuilder(),
        new UserRequestSessionHelper(), 
        new BackgroundMigrationStorage(),
        ServiceLocator.LocalizationService, ServiceLocator.PipelineService)
    {
    }

    /// <summary>
    /// Passes the fixed step key and the caller's group key to the base step; every dependency must
    /// be non-null.
    /// </summary>
    public BasicParametersStep(
      [NotNull] string groupKey, 
      [NotNull] IBasicParametersStepUIBuilder uiBuilder, 
      [NotNull] IUserRequestSessionHelper requestSessionHelper, 
      [NotNull] IBackgroundMigrationStorage migrationStorage,
      [NotNull] ILocalizationService locService, 
      [NotNull] IPipelineService pipelineService) : base("basic_parameters_step", groupKey)
    {
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(requestSessionHelper, nameof(requestSessionHelper));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(locService, nameof(locService));
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.UIBuilder = uiBuilder;
      this.RequestSessionHelper = requestSessionHelper;
      this.MigrationStorage = migrationStorage;
      this.PipelineService = pipelineService;
      this.locService = locService;
    }

    #endregion

    #region Public Methods and Operators

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      await base.OnBeforeStepEnterAsync(moveKind);

      // A value still set here means the step was entered again without CleanupStepAsync in
      // between, which would mix a stale migration with the freshly loaded one.
      Assert.IsTrue(this.Migration == null, "Migration should be cleared on step cleanup.");
      var migration = this.Migration = await this.MigrationStorage.GetAsync();

      Assert.IsTrue(this.CurrentRootUserRequest == null, "Request should be cleared on step cleanup.");
      this.CurrentRootUserRequest = this.CreateRootDataRequest(migration);
      // The request is prepared before BuildUI so the view receives it already set up for display.
      this.RequestSessionHelper.PrepareForDisplay(this.CurrentRootUserRequest);

      this.View.Value = this.UIBuilder.BuildUI(this.CurrentRootUserRequest);

      return WizardStepEnterResult.EnterStep;
    }

    public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      // The default flags are used for both forward and backward moves. If the helper reports
      // failure, the step returns false and the migration is not written.
      var saveSessionIsSuccess =
        await this.RequestSessionHelper.TrySaveSessionAsync(
          this.CurrentRootUserRequest,
          this.WizardController.UserInteraction,
          SessionSaveFlags.Default);

      if (!saveSessionIsSuccess)
      {
        return false;
      }

      // The migration is written only after the session save succeeded, and before the base
      // leaving logic runs.
      await this.MigrationStorage.SaveAsync(this.Migration);

      var isSuccess = await base.OnStepLeavingAsync(moveKind);

      return isSuccess;
    }

    /// <summary>
    /// Resets the held request and migration so the null assertions in OnBeforeStepEnterAsync hold
    /// on the next entry.
    /// </summary>
    protected override async Task CleanupStepAsync()
    {
      this.CurrentRootUserRequest = null;
      this.Migration = null;

      await base.CleanupStepAsync();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Asks the UI pipeline's BasicParameters_CreateParameters processor to fill args.Result for
    /// the given migration. A null result is checked by the assertion before it can reach the UI
    /// builder.
    /// </summary>
    private IUserDataRequest CreateRootDataRequest(Migration migration)
    {
      var createBasicParametersArgs = new CreateBasicParametersArgs(migration);

      this.PipelineService.RunUIPipeline().WizardStep.BasicParameters_CreateParameters(createBasicParametersArgs);

      Assert.IsNotNull(createBasicParametersArgs.Result, "Unable to resolve setting descriptors for the Basic Parameters wizard step.");

      return createBasicParametersArgs.Result;
    }

    #endregion
  }
}
