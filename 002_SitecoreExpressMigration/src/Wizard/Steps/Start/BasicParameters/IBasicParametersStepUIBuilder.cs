/*
 * Builds the WPF control for the basic parameters step from a given user data request.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.BasicParameters
{
	public interface IBasicParametersStepUIBuilder
	{
		Control BuildUI( IUserDataRequest dataRequest );
	}
}
