/*
 * Factory contract that hands out a visitor for each kind of pass over a user data request tree,
 * from modification checks and localization to validation and triggering save actions.
 */
using System.IO.Compression;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface IRequestVisitorFactory
	{
		ICheckIsModifiedVisitor GetCheckIsModifiedVisitor();
		IInvalidateErrorOnChangeVisitor GetInvalidateErrorOnChangeVisitor();
		ILocalizeVisitor GetLocalizeVisitor();
		IPopulateLoggerVisitor GetPopulateLoggerVisitor();
		IRunPreSaveConfirmationsVisitor GetRunPreSaveConfirmationsVisitor();
		IRunValidationVisitor GetRunValidationVisitor();
		ITriggerSaveActionsVisitor GetTriggerSaveActionsVisitor();
	}
}
