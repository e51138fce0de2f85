/*
 * Manages the parameters the user enters for a migration. Initialize runs a UI pipeline that
 * builds the grouped input requests, and it must run once before the other members, which assert
 * it. RevalidateAllInputParameters validates the requests that support validation in parallel and
 * records whether all of them passed. RunPostValidation first exports every request's value into
 * the migration. It then runs a second pipeline whose error messages become PostValidationErrors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInputParameters;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.PostValidateInputParameters;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class UserInputManager : IUserInputManager
  {
    public UserInputManager([NotNull] Migration migration)
      : this(migration, ServiceLocator.PipelineService)
    {
    }

    /// <summary>
    /// Stays false until RevalidateAllInputParameters runs. After that it reflects the latest run,
    /// and it is true when no parameter needs validation.
    /// </summary>
    public bool AllInputParametersValid { get; private set; }

    public IReadOnlyList<GroupParametersRequest> InputParameterRequestGroups
    {
      get
      {
        AssertInitialized();
        return inputParameterRequestGroups;
      }
    }

    public Migration Migration { get; }

    private bool Initialized { get; set; }

    /// <summary>
    /// Starts as an empty array, so readers see no errors before post-validation has run.
    /// </summary>
    public IReadOnlyCollection<string> PostValidationErrors { get; private set; } = new string[0];

    public UserInputManager(
      [NotNull] Migration migration, 
      [NotNull] IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, "pipelineService");
      Assert.ArgumentNotNull(migration, "migration");

      Migration = migration;
      this.pipelineService = pipelineService;
    }

    public void Initialize()
    {
      // A second call fails this assertion, so a successful initialization cannot be repeated.
      Assert.IsTrue(!Initialized, "Instance is already initialized.");

      var pipelineArgs = new CreateInputParametersArgs(Migration);
      UIPipelineRunners.RunUIPipeline(pipelineService).WizardStep.SpecifyParameters_CreateInputParameters(pipelineArgs);
      // Initialized is set only after the pipeline result is stored, so a pipeline that throws
      // leaves the instance uninitialized and a later call can retry.
      inputParameterRequestGroups = pipelineArgs.Result;

      Initialized = true;
    }

    public void RevalidateAllInputParameters()
    {
      AssertInitialized();

      // The shared flag is only ever set to false, so concurrent writes cannot turn a failure back
      // into success. Parallel.ForEach returns only after every item is processed, so the flag is
      // final when it is assigned below.
      var allParamsAreValid = true;
      Parallel.ForEach(
        inputParameterRequestGroups
          .SelectMany(x => x.ParametersToRequest)
          .OfType<IValidatedInputParameter>(),
        validatedParameter =>
        {
          validatedParameter.ValidateAndSetError();
          if (!validatedParameter.IsValid)
            allParamsAreValid = false;
        });

      AllInputParametersValid = allParamsAreValid;
    }

    public void RunPostValidation()
    {
      AssertInitialized();


      // Values are exported before the post-validation pipeline runs, so that pipeline checks the
      // migration with the user's current input.
      SaveInputParametersToMigration();


      var pipelineArgs = new PostValidateInputParametersArgs(Migration);
      UIPipelineRunners.RunUIPipeline(pipelineService).WizardStep.SpecifyParameters_PostValidateInputParameters(pipelineArgs);
      // Each run replaces the errors from the previous run.
      PostValidationErrors = pipelineArgs.ErrorMessages.ToArray();
    }

    public void SaveInputParametersToMigration()
    {
      // Reading through the InputParameterRequestGroups property asserts initialization. Each
      // request writes its own value into the migration, in group order.
      foreach (var parameterRequest in InputParameterRequestGroups.SelectMany(p => p.ParametersToRequest))
      {
        parameterRequest.ExportValueToMigration(Migration);
      }
    }

    private void AssertInitialized()
    {
      Assert.IsTrue(Initialized, "Should be initialized.");
    }

    [NotNull]
    private readonly IPipelineService pipelineService;

    private IReadOnlyList<GroupParametersRequest> inputParameterRequestGroups;
  }
}
