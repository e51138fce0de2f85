/*
 * A settable container for state shared across wizard steps: the migration context, the migration
 * summary and the selection-steps context. WizardCore passes it to every step, and each value is
 * null until assigned.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;

namespace Sitecore.ExpressMigration.Wizard
{
  public class WizardStepsContext : IWizardStepsContext
  {
    public MigrationContext MigrationContext { get; set; }

    public IMigrationSummary MigrationSummary { get; set; }

    public SelectionAllStepsContext SelectionAllStepsContext { get; set; }
  }
}
