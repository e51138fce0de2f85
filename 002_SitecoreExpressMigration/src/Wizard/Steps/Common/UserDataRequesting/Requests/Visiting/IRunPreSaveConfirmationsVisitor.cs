/*
 * Contract for a pass that asks for confirmation of request changes before saving.
 */
using System.IO.Compression;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface IRunPreSaveConfirmationsVisitor
	{
		bool TryConfirmChanges(IUserDataRequest request, IUserInteraction interaction);
	}
}
