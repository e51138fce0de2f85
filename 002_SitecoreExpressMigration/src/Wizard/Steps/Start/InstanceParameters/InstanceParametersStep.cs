/*
 * Runs the wizard step that collects the parameters of the instance being migrated and, on a
 * forward move, turns the stored migration into a migration context for later steps. Entry loads
 * the migration, which earlier steps must already have stored, builds the user data request
 * through the UI pipeline, prepares it and builds the view. Leaving saves the session into the
 * request, then on a forward move builds the context on a background thread; a failure shows an
 * error popup and keeps the wizard on this step. Otherwise the migration is stored and the
 * context, or null on a backward move, is placed in the shared steps context.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Threading.Tasks;

  using Sitecore.ExpressMigration.Core;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Migration.Context;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Sitecore.ExpressMigration.Pipelines;
  using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters;
  using Sitecore.ExpressMigration.Wizard.Steps.Common;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

  public class InstanceParametersStep : WizardStepBase
  {
    private readonly ILocalizationService localizationService;

    private readonly IPipelineService pipelineService;

    public override string Caption => this.localizationService.TranslateByKey("Wizard_Steps_InstanceParameters_Title");

    public override string ShortDescription => null;

    public override string Title => this.localizationService.TranslateByKey("Wizard_Steps_InstanceParameters_Caption");

    private IUserDataRequest CurrentDataRequest { get; set; }

    private Migration CurrentMigration { get; set; }

    private IMigrationContextBuilder MigrationContextBuilder { get; }

    private IBackgroundMigrationStorage MigrationStorage { get; }

    private IUserRequestSessionHelper RequestSessionHelper { get; }

    private IInstanceParametersStepUIBuilder UIBuilder { get; }

    /// <summary>
    /// Default wiring wraps the real context builder in the logging decorator, so a failed build is
    /// logged before its exception reaches TryBuildMigrationContextAsync and is discarded there.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public InstanceParametersStep([NotNull] string groupKey)
      : this(groupKey,
        new InstanceParametersStepUIBuilder(),
        new BackgroundMigrationStorage(),
        new UserRequestSessionHelper(),
        new LoggingMigrationContextBuilder(new MigrationContextBuilder()),
        ServiceLocator.PipelineService,
        ServiceLocator.LocalizationService)
    {
    }

    /// <summary>
    /// Every dependency must be non-null; the fixed key "instance_parameters" and the group key are
    /// passed to the base step.
    /// </summary>
    public InstanceParametersStep(
      [NotNull] string groupKey,
      [NotNull] IInstanceParametersStepUIBuilder uiBuilder,
      [NotNull] IBackgroundMigrationStorage migrationStorage,
      [NotNull] IUserRequestSessionHelper requestSessionHelper,
      [NotNull] IMigrationContextBuilder migrationContextBuilder,
      [NotNull] IPipelineService pipelineService,
      [NotNull] ILocalizationService localizationService)
      : base("instance_parameters", groupKey)
    {
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(requestSessionHelper, nameof(requestSessionHelper));
      Assert.ArgumentNotNull(migrationContextBuilder, nameof(migrationContextBuilder));
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.UIBuilder = uiBuilder;
      this.MigrationStorage = migrationStorage;
      this.RequestSessionHelper = requestSessionHelper;
      this.MigrationContextBuilder = migrationContextBuilder;
      this.pipelineService = pipelineService;
      this.localizationService = localizationService;
    }

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      await base.OnBeforeStepEnterAsync(moveKind);

      // This step only reads the migration; the assertion requires an earlier step to have stored
      // one.
      this.CurrentMigration = await this.MigrationStorage.GetAsync();
      Assert.IsNotNull(this.CurrentMigration, "Migration should be initialized by previous steps.");

      this.CurrentDataRequest = this.ResolveDataRequest(this.CurrentMigration);
      this.RequestSessionHelper.PrepareForDisplay(this.CurrentDataRequest);

      this.View.Value = this.UIBuilder.BuildUI(this.CurrentDataRequest);

      return WizardStepEnterResult.EnterStep;
    }

    public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      // A backward move clears the SaveSecretValues bit from the default flags, so the session is
      // saved without that flag when the user goes back. A forward move keeps the full default
      // flags.
      var sessionSaveFlags = SessionSaveFlags.Default;
      if (moveKind == WizardMoveKind.BackwardMove)
      {
        sessionSaveFlags &= ~SessionSaveFlags.SaveSecretValues;
      }

      var saveSessionIsSuccess =
        await this.RequestSessionHelper.TrySaveSessionAsync(
          this.CurrentDataRequest,
          this.WizardController.UserInteraction,
          sessionSaveFlags);

      // A failed session save aborts before any context is built or the migration is stored.
      if (!saveSessionIsSuccess)
      {
        return false;
      }

      var migration = this.CurrentMigration;

      // Stays null on a backward move, so going back replaces any context already in StepsContext
      // with null.
      MigrationContext newContext = null;
      if (moveKind == WizardMoveKind.ForwardMove)
      {
        // On a build failure the method returns before the save and the StepsContext assignment
        // below, so neither the stored migration nor the shared context changes.
        newContext = await this.TryBuildMigrationContextAsync(migration);
        if (newContext == null)
        {
          this.WizardController.UserInteraction.ShowErrorPopup(
            null,
            this.localizationService.TranslateByKey("Wizard_Steps_InstanceParameters_UnableToCreateMigrationContext"),
            true);
          return false;
        }
      }

      // The migration is stored only after the session save and, on forward moves, a successful
      // context build; the new context is published after the store.
      await this.MigrationStorage.SaveAsync(migration);

      this.StepsContext.MigrationContext = newContext;

      var isSuccess = await base.OnStepLeavingAsync(moveKind);

      return isSuccess;
    }

    /// <summary>
    /// Clears the per-entry request and migration, then returns the base task directly instead of
    /// awaiting it.
    /// </summary>
    protected override Task CleanupStepAsync()
    {
      this.CurrentDataRequest = null;
      this.CurrentMigration = null;

      return base.CleanupStepAsync();
    }

    /// <summary>
    /// Runs the InstanceParameters_CreateParameters UI pipeline for the migration and returns its
    /// ResultRequest; a null request is checked by the assertion.
    /// </summary>
    private IUserDataRequest ResolveDataRequest(Migration migration)
    {
      var createInstanceParamsArgs = new CreateInstanceParametersArgs(migration);

      this.pipelineService.RunUIPipeline().WizardStep.InstanceParameters_CreateParameters(createInstanceParamsArgs);

      Assert.IsNotNull(createInstanceParamsArgs.ResultRequest, "Unable to create input parameters.");

      return createInstanceParamsArgs.ResultRequest;
    }

    /// <summary>
    /// Runs the synchronous build through Task.Run so the awaiting caller is not blocked while it
    /// runs, and turns any exception into null. The cause is dropped here, so logging it is left to
    /// the builder, such as LoggingMigrationContextBuilder.
    /// </summary>
    private async Task<MigrationContext> TryBuildMigrationContextAsync(Migration migration)
    {
      try
      {
        var migrationContext = await Task.Run(() => this.MigrationContextBuilder.BuildMigrationContext(migration));
        return migrationContext;
      }
      catch
      {
        return null;
      }
    }
  }
}
