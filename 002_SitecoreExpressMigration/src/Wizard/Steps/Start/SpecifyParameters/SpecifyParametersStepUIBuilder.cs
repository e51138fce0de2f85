/*
 * Builds the UI for the wizard step where migration parameters are specified. An input manager is
 * created for the migration, and a view model is built on it and initialized asynchronously. The
 * view and the view model are then paired into a WizardStepUI. The input manager factory can be
 * injected.
 */
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class SpecifyParametersStepUIBuilder : ISpecifyParametersStepUIBuilder
  {
    /// <summary>
    /// The parameterless constructor falls back to UserInputManagerFactory.
    /// </summary>
    public SpecifyParametersStepUIBuilder()
      : this(new UserInputManagerFactory())
    {
    }

    public SpecifyParametersStepUIBuilder([NotNull] IUserInputManagerFactory inputManagerFactory)
    {
      Assert.ArgumentNotNull(inputManagerFactory, "inputManagerFactory");
      InputManagerFactory = inputManagerFactory;
    }

    public async Task<WizardStepUI<ISpecifyParametersStepUIController>> CreateUIAsync(
      Migration migration, 
      IUserInteraction userInteraction,
      string stepCaption)
    {
      Assert.ArgumentNotNull(migration, "migration");
      Assert.ArgumentNotNull(userInteraction, "userInteraction");
      Assert.ArgumentNotNullOrEmpty(stepCaption, "stepCaption");

      var paramManager = InputManagerFactory.Create(migration);
      var viewModel = new SpecifyParametersStepViewModel(paramManager, userInteraction, stepCaption);
      // Initialization is awaited before the view is constructed, so the view only ever receives a
      // view model that has finished initializing.
      await viewModel.InitializeAsync();

      // The same view model is passed to the view and also returned as the step's
      // ISpecifyParametersStepUIController.
      return new WizardStepUI<ISpecifyParametersStepUIController>(new SpecifyParametersStepView(viewModel), viewModel);
    }

    [NotNull]
    private IUserInputManagerFactory InputManagerFactory { get; }
  }
}
