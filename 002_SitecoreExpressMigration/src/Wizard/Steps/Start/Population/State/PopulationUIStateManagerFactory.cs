/*
 * Creates a new PopulationUIStateManager for the given navigation and UI controllers on each call.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
  public class PopulationUIStateManagerFactory : IPopulationUIStateManagerFactory
  {
    public IPopulationUIStateManager Create(IWizardNavigationController navigationController, IPopulationStepUIController uiController)
    {
      return new PopulationUIStateManager(navigationController, uiController);
    }
  }
}
