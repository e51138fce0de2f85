/*
 * Summary step controller that raises ReportRequested when a report is asked for.
 */
using System;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
	public interface ISummaryStepUIController
	{
		event EventHandler ReportRequested;
	}
}
