/*
 * Implements a wizard step that asks the user for parameters of the enabled plugins that implement
 * IUIConfigurableModulePlugin. On entry it collects those plugins, loads the stored migration,
 * runs a UI pipeline to build a root user data request, prepares that request for display and
 * builds the view from it. The step is skipped when no such plugin exists or when the pipeline's
 * result holds a null request. On leaving, it saves the request session through the session helper
 * and, only if that succeeds, persists the migration before calling the base. Cleanup clears the
 * request and migration that entry and leaving share.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Threading.Tasks;
  using Common;
  using Common.UserDataRequesting;
  using Common.UserDataRequesting.Requests;
  using Core;
  using Core.Configuration;
  using Core.Data;
  using Core.Diagnostics;
  using Core.Globalization;
  using Core.LocalStorage.Migrations;
  using Core.Pipelines.PipelinesService;
  using Core.Plugin;
  using ModuleConfiguration;
  using Pipelines;
  using Pipelines.WizardSteps.CreateModuleParameters;

  public class ModuleParametersStep : WizardStepBase
  {
    public override string Caption
    {
      get
      {
        return this.LocalizationService.TranslateByKey("Wizard_Steps_ModuleParameters_Caption");
      }
    }

    public override string ShortDescription
    {
      get
      {
        return null;
      }
    }

    public override string Title
    {
      get
      {
        return this.LocalizationService.TranslateByKey("Wizard_Steps_ModuleParameters_Title");
      }
    }

    /// <summary>
    /// Loaded on entry and saved on leaving; reset to null when the pipeline yields no request, and
    /// on cleanup.
    /// </summary>
    private Migration CurrentMigration
    {
      get;
      set;
    }

    private ILocalizationService LocalizationService
    {
      get;
    }

    private IBackgroundMigrationStorage MigrationStorage
    {
      get;
    }

    private IPipelineService PipelineService
    {
      get;
    }

    private IPluginManager PluginManager
    {
      get;
    }

    private IUserRequestSessionHelper RequestSessionHelper
    {
      get;
    }

    /// <summary>
    /// Built on entry and handed to the session helper when leaving, so leaving relies on a
    /// successful entry having set it.
    /// </summary>
    private IUserDataRequest RootDataRequest
    {
      get;
      set;
    }

    private IModuleParametersStepUIBuilder UIBuilder
    {
      get;
    }

    /// <summary>
    /// Wires default implementations for the helpers and storage, and takes the pipeline and
    /// localization services from ServiceLocator.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public ModuleParametersStep(string groupKey, IPluginManager pluginManager)
      : this(groupKey, pluginManager, new UserRequestSessionHelper(), new ModuleParametersStepUIBuilder(), new BackgroundMigrationStorage(), ServiceLocator.PipelineService, ServiceLocator.LocalizationService)
    {
      
    }

    /// <summary>
    /// Every dependency is required; the asserts reject a null one before anything is assigned.
    /// </summary>
    public ModuleParametersStep(string groupKey, IPluginManager pluginManager, IUserRequestSessionHelper requestSessionHelper, IModuleParametersStepUIBuilder uiBuilder, IBackgroundMigrationStorage migrationStorage, IPipelineService pipelineService, ILocalizationService localizationService)
      : base("plugin_parameters", groupKey)
    {
      Assert.ArgumentNotNull(pluginManager, "pluginManager");
      Assert.ArgumentNotNull(requestSessionHelper, "requestSessionHelper");
      Assert.ArgumentNotNull(uiBuilder, "uiBuilder");
      Assert.ArgumentNotNull(migrationStorage, "migrationStorage");
      Assert.ArgumentNotNull(pipelineService, "pipelineService");
      Assert.ArgumentNotNull(localizationService, "localizationService");

      this.PluginManager = pluginManager;
      this.RequestSessionHelper = requestSessionHelper;
      this.UIBuilder = uiBuilder;
      this.MigrationStorage = migrationStorage;
      this.PipelineService = pipelineService;
      this.LocalizationService = localizationService;
    }

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      await base.OnBeforeStepEnterAsync(moveKind);

      // Plugins are checked before the migration is loaded, so a step with nothing to configure is
      // skipped without reading storage.
      var configurableModules = await this.GetConfigurableModulesAsync();
      if (configurableModules.Count == 0)
      {
        return WizardStepEnterResult.SkipStep;
      }

      this.CurrentMigration = await this.MigrationStorage.GetAsync();

      // The pipeline needs the migration context, which this step reads from the shared steps
      // context rather than creating itself.
      Assert.IsNotNull(this.StepsContext.MigrationContext, "Migration context should be initialized by the previous steps.");

      this.RootDataRequest = await this.ResolveRequestAsync(
        this.CurrentMigration,
        this.StepsContext.MigrationContext,
        configurableModules);

      // The pipeline may return a Result whose Value is null; the migration loaded above is then
      // dropped, so nothing is kept for a skipped step.
      if (this.RootDataRequest == null)
      {
        this.CurrentMigration = null;

        return WizardStepEnterResult.SkipStep;
      }

      // The request is prepared before the UI is built from it, so the view model receives the
      // prepared request.
      this.RequestSessionHelper.PrepareForDisplay(this.RootDataRequest);

      this.View.Value = this.UIBuilder.BuildUI(this.RootDataRequest);

      return WizardStepEnterResult.EnterStep;
    }

    public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      // Starts from the default flags; a backward move clears the ForwardMoveOnly bit, which
      // changes nothing if Default does not include it.
      var sessionSaveFlags = SessionSaveFlags.Default;

      if (moveKind == WizardMoveKind.BackwardMove)
      {
        sessionSaveFlags &= ~SessionSaveFlags.ForwardMoveOnly;
      }

      var trySaveSessionAsync = await this.RequestSessionHelper.TrySaveSessionAsync(
        this.RootDataRequest,
        this.WizardController.UserInteraction,
        sessionSaveFlags);

      // A failed session save returns false without saving the migration or calling the base.
      if (!trySaveSessionAsync)
      {
        return false;
      }

      // Runs only after the session save succeeded, so the migration is never persisted alongside
      // an unsaved session.
      await this.MigrationStorage.SaveAsync(this.CurrentMigration);

      var onStepLeavingAsync = await base.OnStepLeavingAsync(moveKind);
      return onStepLeavingAsync;
    }

    protected override Task CleanupStepAsync()
    {
      this.RootDataRequest = null;

      this.CurrentMigration = null;

      return base.CleanupStepAsync();
    }

    /// <summary>
    /// Enumerates enabled plugins on a thread-pool task and materializes them into an array, so the
    /// returned count is fixed and enumeration happens once.
    /// </summary>
    private async Task<IReadOnlyCollection<IUIConfigurableModulePlugin>> GetConfigurableModulesAsync()
    {
      var configurableModules = (await Task.Run(
          () => this.PluginManager.GetEnabledPlugins().OfType<IUIConfigurableModulePlugin>())
        .ConfigureAwait(false)).ToArray();

      return configurableModules;
    }

    /// <summary>
    /// Fills CreateModuleParametersArgs, runs the ModuleParameters_CreateParametersAsync pipeline,
    /// asserts that it set Result and returns Result.Value, which may itself be null.
    /// </summary>
    private async Task<IUserDataRequest> ResolveRequestAsync(Migration migration, MigrationContext migrationContext, IReadOnlyCollection<IUIConfigurableModulePlugin> configurableModules)
    {
      var createRequestArgs = new CreateModuleParametersArgs(migration, migrationContext, configurableModules);

      await UIPipelineRunners.RunUIPipeline(this.PipelineService)
        .WizardStep.ModuleParameters_CreateParametersAsync(createRequestArgs)
        .ConfigureAwait(false);

      Assert.IsNotNull(createRequestArgs.Result, "Unable to resolve user data request via pipeline.");

      return createRequestArgs.Result.Value;
    }
  }
}
