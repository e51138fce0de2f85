/*
 * Builds the WPF control for the module parameters step from a root user data request.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters
{
	public interface IModuleParametersStepUIBuilder
	{
		Control BuildUI( IUserDataRequest rootRequest );
	}
}
