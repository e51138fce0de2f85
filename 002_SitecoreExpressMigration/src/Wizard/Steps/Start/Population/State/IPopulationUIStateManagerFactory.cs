/*
 * Creates a population UI state manager from the wizard navigation controller and the population
 * step UI controller.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
	public interface IPopulationUIStateManagerFactory
	{
		IPopulationUIStateManager Create(IWizardNavigationController navigationController, IPopulationStepUIController uiController);
	}
}
