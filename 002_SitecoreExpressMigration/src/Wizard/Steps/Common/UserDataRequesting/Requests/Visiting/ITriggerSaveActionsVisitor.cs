/*
 * Contract for a pass that triggers save actions, starting from a given request.
 */
using System.IO.Compression;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface ITriggerSaveActionsVisitor
	{
		void TriggerSaveForAllRequests( IUserDataRequest request );
	}
}
