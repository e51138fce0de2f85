/*
 * Builds the migration step view and a view model for the given manager, and returns the view
 * model as both the view's DataContext and the step's UI controller.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
  using Core.Diagnostics;
  using Core.Migration;
  using Wizard.Steps.Common;
  public class MigrationStepUIBuilder : IMigrationStepUIBuilder
  {
    public WizardStepUI<IMigrationStepUIController> BuildUI(IMigrationManager migrationManager)
    {
      Assert.ArgumentNotNull(migrationManager, nameof(migrationManager));
      var viewModel = new MigrationStepViewModel(migrationManager);
      return new WizardStepUI<IMigrationStepUIController>(new MigrationStepView(viewModel), viewModel);
    }
  }
}
