/*
 * Final wizard step that turns the migration summary in StepsContext into a result message and
 * shows it. On entry it enters the wizard's disabled move-previous scope and maps the summary's
 * MigrationResult onto a SummaryMessageKind. It then builds the view for that kind and wires the
 * view's report request to highlight the report file through the external resources runner. The
 * caption, title and next-button texts come from the localization service.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  public class SummaryStep : WizardStepBase
  {
    private readonly ILocalizationService localizationService;

    private IExternalResourcesRunner ExternalResRunner { get; }

    private ISummaryStepUIBuilder UIBuilder { get; }

    public override string Caption
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_Summary_Caption");
      }
    }

    /// <summary>
    /// Replaces the default next-button label on this step with a localized one.
    /// </summary>
    public override string MoveNextLabelOverride
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_Summary_NextButtonLabel");
      }
    }

    public override string ShortDescription
    {
      get
      {
        return null;
      }
    }

    public override string Title
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_Summary_Title");
      }
    }

    /// <summary>
    /// Default wiring with a new UI builder and runner and the shared localization service.
    /// </summary>
    public SummaryStep(string groupKey)
      : this(groupKey, new SummaryStepUIBuilder(), new ExternalResourcesRunner(), ServiceLocator.LocalizationService)
    {
    }

    public SummaryStep(string groupKey, ISummaryStepUIBuilder uiBuilder, IExternalResourcesRunner externalResRunner, ILocalizationService localizationService)
      : base("wizard_summary_step", groupKey)
    {
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(externalResRunner, nameof(externalResRunner));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.UIBuilder = uiBuilder;
      this.ExternalResRunner = externalResRunner;
      this.localizationService = localizationService;
    }

    /// <summary>
    /// One-to-one mapping; for example, DoneWithWarnings gives SuccessWithWarnings and Cancelled
    /// gives Aborted. Any other value throws ArgumentOutOfRangeException, which stops the step from
    /// being entered.
    /// </summary>
    private static SummaryMessageKind ResolveMessageKind(MigrationResult migrationResult)
    {
      switch (migrationResult)
      {
        case MigrationResult.Done:
          return SummaryMessageKind.Success;

        case MigrationResult.DoneWithWarnings:
          return SummaryMessageKind.SuccessWithWarnings;

        case MigrationResult.Failed:
          return SummaryMessageKind.Failed;
        case MigrationResult.Cancelled:
          return SummaryMessageKind.Aborted;

        default:
          throw new ArgumentOutOfRangeException(nameof(migrationResult), migrationResult, null);
      }
    }

    /// <summary>
    /// Requires the summary to be set by an earlier step. The disabled move-previous scope is
    /// entered before the UI is built and is not left in this class.
    /// </summary>
    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      IMigrationSummary migrationSummary = StepsContext.MigrationSummary;
      Assert.IsNotNull(migrationSummary, "Migration summary should be present at this stage - filled by MigrationStep.");

      WizardController.EnterDisabledMovePrevScope();
      WizardStepUI<ISummaryStepUIController> uiResult = UIBuilder.Create(ResolveMessageKind(migrationSummary.Result));
      ISummaryStepUIController controller = uiResult.UIController;
      // The lambda captures the summary read on entry, so every report request uses that summary's
      // ReportFilePath.
      controller.ReportRequested += (obj, args) => this.ExternalResRunner.HighlightFileOnFileSystem(migrationSummary.ReportFilePath);
      View.Value = uiResult.View;
      return await base.OnBeforeStepEnterAsync(moveKind);
    }
  }
}
