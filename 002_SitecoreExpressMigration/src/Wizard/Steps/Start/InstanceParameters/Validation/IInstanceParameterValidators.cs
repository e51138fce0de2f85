/*
 * Supplies request validators for instance parameters; it has one, for the website path.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation
{
	public interface IInstanceParameterValidators
	{
		IRequestValidator WebsitePath();
	}
}
