/*
 * View model that serves as the step's UI controller. It lets an IUserInputManager do the work on
 * pool threads. InitializeAsync initializes the manager and exposes its parameter request groups
 * for binding. TryGetResult runs three stages in order: per-parameter revalidation,
 * post-validation, then saving the inputs into the manager's Migration. The first stage that fails
 * shows an error popup and ends the call with an empty Optional.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class SpecifyParametersStepViewModel : ISpecifyParametersStepUIController
  {
    public SpecifyParametersStepViewModel(
      [NotNull] IUserInputManager userInputManager, 
      [NotNull] IUserInteraction userInteraction,
      [NotNull] string stepCaption)
        :this(userInputManager, userInteraction, stepCaption, ServiceLocator.LocalizationService)
    {
    }

    public SpecifyParametersStepViewModel(
      [NotNull] IUserInputManager userInputManager, 
      [NotNull] IUserInteraction userInteraction, 
      [NotNull] string stepCaption,
      [NotNull] ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(userInputManager, nameof(userInputManager));
      Assert.ArgumentNotNull(userInteraction, nameof(userInteraction));
      Assert.ArgumentNotNullOrEmpty(stepCaption, nameof(stepCaption));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.UserInputManager = userInputManager;
      this.UserInteraction = userInteraction;
      this.StepCaption = stepCaption;
      this.LocalizationService = localizationService;
    }

    /// <summary>
    /// Stays null until InitializeAsync completes.
    /// </summary>
    [CanBeNull]
    public IReadOnlyList<GroupParametersRequest> InputParameterRequestGroups { get; private set; }
    [NotNull]
    private ILocalizationService LocalizationService { get; }
    [NotNull]
    private string StepCaption { get; }
    [NotNull]
    private IUserInputManager UserInputManager { get; }
    [NotNull]
    private IUserInteraction UserInteraction { get; }

    public async Task InitializeAsync()
    {
      // Initialization runs through Task.Run, off the calling thread; the groups are read only
      // after it finishes.
      await Task.Run(() => this.UserInputManager.Initialize());

      this.InputParameterRequestGroups = this.UserInputManager.InputParameterRequestGroups;
    }

    public async Task<Optional<Migration>> TryGetResult()
    {
      await Task.Run(() => this.UserInputManager.RevalidateAllInputParameters());
      if (this.UserInputManager.AllInputParametersValid == false)
      {
        string message = this.LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_InputValidationFailedPopup");
        this.UserInteraction.ShowErrorPopup(this.StepCaption, message, true);
        return Optional<Migration>.Empty;
      }

      // Post-validation runs only after every single parameter has passed revalidation.
      await Task.Run(() => this.UserInputManager.RunPostValidation());
      var postValidationErrors = this.UserInputManager.PostValidationErrors;
      if (postValidationErrors.Count > 0)
      {
        // The message is the translated heading followed by one line per error, each starting with
        // "- ". For example, errors A and B give the heading, then a line "- A", then a line "-
        // B".
        var messageBuilder = new StringBuilder();
        messageBuilder.Append(this.LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_PostValidationFailedPopup"));
        foreach (var postValidationError in postValidationErrors)
        {
          messageBuilder.AppendLine();
          messageBuilder.Append("- ");
          messageBuilder.Append(postValidationError);
        }
        this.UserInteraction.ShowErrorPopup(this.StepCaption, messageBuilder.ToString(), false);
        return Optional<Migration>.Empty;
      }

      // Reached only when both validation stages pass; the inputs are written into
      // UserInputManager.Migration, which is then returned.
      await Task.Run(() => this.UserInputManager.SaveInputParametersToMigration());

      return new Optional<Migration>(this.UserInputManager.Migration);
    }
  }
}
