/*
 * Builds the migration step's UI, typed by its controller interface, from an IMigrationManager
 * instance.
 */
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
	public interface IMigrationStepUIBuilder
	{
		WizardStepUI<IMigrationStepUIController> BuildUI( IMigrationManager migrationManager );
	}
}
