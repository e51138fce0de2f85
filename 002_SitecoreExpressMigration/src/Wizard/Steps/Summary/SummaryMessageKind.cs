/*
 * Outcome kinds shown on the summary step; Undefined is the zero default.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
	public enum SummaryMessageKind
	{
		Undefined,
		Success,
		SuccessWithWarnings,
		Failed,
		Aborted
	}
}
