/*
 * Contract for a pass that validates a given request and returns one ValidationStatus.
 */
using System.IO.Compression;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface IRunValidationVisitor
	{
		Requests.Validation.ValidationStatus ValidateRequests( IUserDataRequest request );
	}
}
