/*
 * Builds the WPF control for the instance parameters step from a given user data request.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
	public interface IInstanceParametersStepUIBuilder
	{
		Control BuildUI( IUserDataRequest dataRequest );
	}
}
