/*
 * Builds the population step UI, paired with its population UI controller.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
	public interface IPopulationStepUIBuilder
	{
		WizardStepUI<IPopulationStepUIController> BuildUI();
	}
}
