/*
 * Gives a fluent, typed path to the wizard-step pipelines. The extension method wraps the service
 * in a struct, and its WizardStep property wraps it again. Each method passes its args to the
 * service under a fixed pipeline name. Methods ending in Async return the task from RunAsync; the
 * others use Run.
 */
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInputParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.GetAdditionalParameterWarnings;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.PostValidateInputParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession;

namespace Sitecore.ExpressMigration.Pipelines
{
  /// <summary>
  /// Entry point for running the wizard's UI pipelines through the pipeline service, used as
  /// pipelineService.RunUIPipeline().WizardStep.BasicParameters_CreateParameters(args). Each method
  /// names its pipeline as "group.name", the name under which the pipeline is configured.
  /// </summary>
  public static class UIPipelineRunners
  {
    public static UIPipelines RunUIPipeline([NotNull] this IPipelineService pipelineService)
    {
      // The structs do not check the service, so this is the only null check on the fluent path.
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      return new UIPipelines(pipelineService);
    }

    public struct UIPipelines
    {
      private readonly IPipelineService pipelineService;

      public UIPipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      /// <summary>
      /// Each read builds a new struct around the same service.
      /// </summary>
      public WizardStepPipelines WizardStep => new WizardStepPipelines(this.pipelineService);
    }

    public struct WizardStepPipelines
    {
      private readonly IPipelineService pipelineService;

      public WizardStepPipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      public void AdditionalParameters_GetWarnings(GetAdditionalParameterWarningsArgs args)
      {
        // The string must match the pipeline's configured name exactly; nothing here checks it at
        // compile time.
        this.pipelineService.Run("wizardSteps.getAdditionalParameterWarnings", args);
      }

      public void BasicParameters_CreateParameters(CreateBasicParametersArgs args)
      {
        this.pipelineService.Run("wizardSteps.createBasicParameters", args);
      }

      public void InstanceParameters_CreateParameters(CreateInstanceParametersArgs args)
      {
        this.pipelineService.Run("wizardSteps.createInstanceParameters", args);
      }

      /// <summary>
      /// Returns the service's task so the caller can await the pipeline; the other
      /// parameter-creation pipelines here run synchronously.
      /// </summary>
      public Task ModuleParameters_CreateParametersAsync(CreateModuleParametersArgs args)
      {
        return this.pipelineService.RunAsync("wizardSteps.createModuleParameters", args);
      }

      public void SpecifyParameters_CreateInputParameters(CreateInputParametersArgs args)
      {
        this.pipelineService.Run("wizardSteps.createInputParameters", args);
      }

      public void SpecifyParameters_PostValidateInputParameters(PostValidateInputParametersArgs args)
      {
        this.pipelineService.Run("wizardSteps.postValidateInputParameters", args);
      }

      /// <summary>
      /// Asynchronous, since its processors include async ones such as the request validation step.
      /// </summary>
      public Task UserDataRequesting_SaveSessionAsync(SaveUserRequestSessionArgs args)
      {
        return this.pipelineService.RunAsync("wizardSteps.saveUserRequestSession", args);
      }
    }
  }
}
