/*
 * Settable slots the wizard steps share for the migration context, its summary and the selection
 * state across all steps.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// State the steps share.
  /// </summary>
  public interface IWizardStepsContext
  {
    MigrationContext MigrationContext { get; set; }

    IMigrationSummary MigrationSummary { get; set; }

    SelectionAllStepsContext SelectionAllStepsContext { get; set; }
  }
}
