/*
 * Settable bag of state shared across wizard steps: the migration context, its summary and the
 * selection steps' context, each null until assigned.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;

namespace Sitecore.ExpressMigration.Wizard.Core
{
  public class WizardStepsContext : IWizardStepsContext
  {
    public MigrationContext MigrationContext { get; set; }

    public IMigrationSummary MigrationSummary { get; set; }

    public SelectionAllStepsContext SelectionAllStepsContext { get; set; }
  }
}
