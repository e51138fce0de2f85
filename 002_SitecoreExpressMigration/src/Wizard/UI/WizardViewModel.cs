/*
 * Exposes wizard state to the view. The active step, the busy flag, the next and previous commands
 * and the button labels all come from the wizard core's observable properties. It also owns a tab
 * panel engine for the core's step collection and pushes every active step change into it.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Helpers;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sitecore.ExpressMigration.Wizard.UI
{
  public class WizardViewModel : ReactiveObject
  {
    /// <summary>
    /// These helpers turn the core's observables into read-only properties that raise change
    /// notifications.
    /// </summary>
    private readonly ObservableAsPropertyHelper<IWizardStepBasic> activeStep;
    private readonly ObservableAsPropertyHelper<bool> isBusy;
    private readonly ObservableAsPropertyHelper<string> nextButtonLabel;
    private readonly ObservableAsPropertyHelper<string> prevButtonLabel;

    public IWizardStepBasic ActiveStep => activeStep.Value;

    public bool IsBusy => isBusy.Value;

    public ICommand MoveToNextStep { get; }
    public ICommand MoveToPreviousStep { get; }

    public string NextButtonLabel => nextButtonLabel.Value;
    public string PrevButtonLabel => prevButtonLabel.Value;

    public WizardTabPanelEngine TabPanelEngine { get; }

    private IWizardCore WizardCore { get; }

    public WizardViewModel([NotNull] IWizardCore wizardCore, [NotNull] IWizardGroupManager groupManager, [NotNull] ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(wizardCore, nameof(wizardCore));
      Assert.ArgumentNotNull(groupManager, nameof(groupManager));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      WizardCore = wizardCore;
      TabPanelEngine = new WizardTabPanelEngine(wizardCore.WizardSteps, groupManager);

      // Each command can run only while its matching availability equals Available; the command
      // parameter is ignored.
      MoveToNextStep = ReactiveCommand.CreateFromTask<object>(
        MoveToNextStepAsync,
        wizardCore.NextStepAvailabilityMut.Select(v => MoveAvailability.Available == v));

      MoveToPreviousStep = ReactiveCommand.CreateFromTask<object>(
        MoveToPreviousStepAsync,
        wizardCore.PreviousStepAvailabilityMut.Select(v => MoveAvailability.Available == v));

      wizardCore.IsBusyMut.ToProperty(this, vm => vm.IsBusy, out isBusy);
      var activeStepMut = wizardCore.ActiveStepMut;
      // Makes the tab panel's selection follow the core's active step.
      activeStepMut.Subscribe(step => TabPanelEngine.SetNewActiveStep(step));
      activeStepMut.ToProperty(this, vm => vm.ActiveStep, out activeStep);

      // Default labels are translated once, here. A step's non-null override replaces them, and a
      // null active step shows the defaults.
      string defaultNextButtonLabel = localizationService.TranslateByKey("Wizard_Core_NextButtonLabel");
      string defaultPrevButtonLabel = localizationService.TranslateByKey("Wizard_Core_PrevButtonLabel");

      activeStepMut.Select(s => s?.MoveNextLabelOverride ?? defaultNextButtonLabel).ToProperty(this, vm => vm.NextButtonLabel, out nextButtonLabel);
      activeStepMut.Select(s => s?.MovePrevLabelOverride ?? defaultPrevButtonLabel).ToProperty(this, vm => vm.PrevButtonLabel, out prevButtonLabel);
    }

    private async Task MoveToNextStepAsync(object a)
    {
      await WizardCore.MoveToNextStepAsync();
    }

    private async Task MoveToPreviousStepAsync(object a)
    {
      await WizardCore.MoveToPreviousStepAsync();
    }
  }
}
