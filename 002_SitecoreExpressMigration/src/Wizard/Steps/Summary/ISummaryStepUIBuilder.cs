/*
 * Creates the summary step UI and its controller for a given SummaryMessageKind.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
	public interface ISummaryStepUIBuilder
	{
		WizardStepUI<ISummaryStepUIController> Create( SummaryMessageKind summaryMessageKind );
	}
}
