/*
 * Drives a linear wizard over an ordered list of steps. InitializeAsync initializes each step in
 * turn and then moves to the first step. Every forward or backward move goes through
 * PerformStepTransitionAsync. That method lets the current step veto leaving, passes over steps
 * that ask to be skipped, updates the active step and move availability, notifies both steps, and
 * runs the finalizer on a forward move from the final step. Move availability and the busy flag
 * come from counters, so disable and busy requests can nest but must be balanced. Their results
 * are published through mutable properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard
{
  public static class WizardCoreExtension
  {
    /// <summary>
    /// Raises both disable counters; a later EnableNextPrevMoves or a matching pair of enable calls
    /// has to balance it.
    /// </summary>
    public static void DisableNextPrevMoves([NotNull] this IWizardCore wizardCore)
    {
      wizardCore.DisableMoveNextStep();
      wizardCore.DisableMovePreviousStep();
    }

    /// <summary>
    /// Both counters must be above zero, otherwise the enable assertion fails.
    /// </summary>
    public static void EnableNextPrevMoves([NotNull] this IWizardCore wizardCore)
    {
      wizardCore.EnableMoveNextStep();
      wizardCore.EnableMovePreviousStep();
    }
  }

  public class WizardCore : IWizardCore, IWizardController
  {
    public IReadOnlyMutableProperty<IWizardStepBasic> ActiveStepMut => activeStepMut;

    public IReadOnlyMutableProperty<bool> IsBusyMut => isBusyMut;

    public IReadOnlyMutableProperty<bool> IsFinalStepMut => isFinalStepMut;

    public IReadOnlyMutableProperty<MoveAvailability> NextStepAvailabilityMut => nextStepAvailabilityMut;

    public IReadOnlyMutableProperty<MoveAvailability> PreviousStepAvailabilityMut => previousStepAvailabilityMut;

    [NotNull]
    private List<IWizardStep> CoreWizardSteps { get; }

    public IWizardStepsContext StepsContext { get; }

    [NotNull]
    private string UnexpectedErrorDuringTransitionMessage { get; }

    public IUserInteraction UserInteraction { get; }

    private bool WasFinalized { get; set; }

    [NotNull]
    private IWizardFinalizer WizardFinalizer { get; }

    public ObservableCollection<IWizardStepBasic> WizardSteps { get; }

    /// <summary>
    /// Takes the localization service and logger from ServiceLocator.
    /// </summary>
    [UsedImplicitly]
    public WizardCore(
      [NotNull] IEnumerable<IWizardStep> steps, 
      [NotNull] IUserInteraction userInteraction, 
      [NotNull] IWizardFinalizer wizardFinalizer)
      : this(steps, userInteraction, wizardFinalizer, ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public WizardCore(
      [NotNull] IEnumerable<IWizardStep> steps, 
      [NotNull] IUserInteraction userInteraction, 
      [NotNull] IWizardFinalizer wizardFinalizer, 
      [NotNull] ILocalizationService localizationService, 
      [NotNull] ILogger logger)
    {
      Assert.ArgumentNotNull(userInteraction, "userInteraction");
      Assert.ArgumentNotNull(wizardFinalizer, "wizardFinalizer");
      Assert.ArgumentNotNull(steps, "steps");
      Assert.ArgumentNotNull(localizationService, "localizationService");
      Assert.ArgumentNotNull(logger, "logger");

      // The steps are copied into a list, so later changes to the passed sequence do not affect
      // navigation.
      CoreWizardSteps = new List<IWizardStep>(steps);
      UserInteraction = userInteraction;
      WizardFinalizer = wizardFinalizer;
      this.logger = logger;
      // The error text is translated once here. TranslateByKey throws on a missing key, which
      // makes construction fail.
      UnexpectedErrorDuringTransitionMessage = localizationService.TranslateByKey("Wizard_Core_UnexpectedErrorDuringTransition");

      StepsContext = new WizardStepsContext();
      // WizardSteps is a separate collection built from the same steps; navigation always uses
      // CoreWizardSteps.
      WizardSteps = new ObservableCollection<IWizardStepBasic>(CoreWizardSteps);

      activeStepMut = new MutableProperty<IWizardStepBasic>();
      previousStepAvailabilityMut = MutableProperty.FromValue(MoveAvailability.Invalid);
      nextStepAvailabilityMut = MutableProperty.FromValue(MoveAvailability.Invalid);
      isBusyMut = MutableProperty.FromValue(false);
      isFinalStepMut = MutableProperty.FromValue(false);

      // -1 means no step is active yet, so the first forward move targets index 0.
      activeStepIndex = -1;

      // With index -1 and the counters at zero, Next becomes Available and Previous NotAvailable.
      // IsFinal is true only when there are no steps.
      RefreshMoveAvailabilityAndIsFinal();
    }

    [Pure]
    private static T GetElementByIndexOrDefault<T>(IList<T> input, int index)
    {
      // -1 and indexes at or past the end yield default(T), which is null for steps.
      if (index == -1 || index >= input.Count)
        return default(T);
      return input[index];
    }

    public void DisableMoveNextStep()
    {
      // Callers disable a move independently of each other. The move stays disabled until each
      // disable is matched by an enable.
      ++nextStepDisabledCounter;
      RefreshMoveAvailabilityAndIsFinal();
    }

    public void DisableMovePreviousStep()
    {
      ++previousStepDisabledCounter;
      RefreshMoveAvailabilityAndIsFinal();
    }

    /// <summary>
    /// Rx's Disposable.Create runs StopWait only on the first Dispose, so a using block keeps the
    /// busy counter balanced even when an exception is thrown.
    /// </summary>
    public IDisposable EnterBusyScope()
    {
      StartWait();
      return Disposable.Create(StopWait);
    }

    public IDisposable EnterDisabledMoveNextScope()
    {
      DisableMoveNextStep();
      return Disposable.Create(EnableMoveNextStep);
    }

    public IDisposable EnterDisabledMovePrevScope()
    {
      DisableMovePreviousStep();
      return Disposable.Create(EnableMovePreviousStep);
    }

    public void EnableMoveNextStep()
    {
      // Enabling without a matching disable fails this assertion, so the unsigned counter never
      // wraps below zero.
      Assert.IsTrue(nextStepDisabledCounter != 0, "Cannot enable already enabled button.");
      --nextStepDisabledCounter;
      RefreshMoveAvailabilityAndIsFinal();
    }

    public void EnableMovePreviousStep()
    {
      Assert.IsTrue(previousStepDisabledCounter != 0, "Cannot enable already enabled button.");
      --previousStepDisabledCounter;
      RefreshMoveAvailabilityAndIsFinal();
    }

    public async Task InitializeAsync()
    {
      // Steps are initialized one after another, each awaited before the next, with this wizard as
      // controller and the shared StepsContext.
      Assert.IsTrue(!isInitialized, "Wizard was already initialized.");
      foreach (var step in CoreWizardSteps)
      {
        await step.InitializeStepAsync(this, StepsContext);
      }
      // The flag must be set before the first move because PerformStepTransitionAsync asserts it.
      isInitialized = true;

      // From index -1 this enters the first step that does not ask to be skipped. If a step
      // disabled Next during initialization, no step is entered.
      await MoveToNextStepAsync();
    }

    public async Task MoveToNextStepAsync()
    {
      // A call made while the move is unavailable is ignored and does not throw.
      if (NextStepAvailabilityMut.Value == MoveAvailability.Available)
      {
        await PerformStepTransitionAsync(activeStepIndex + 1, WizardMoveKind.ForwardMove);
      }
    }

    public async Task MoveToPreviousStepAsync()
    {
      if (previousStepAvailabilityMut.Value == MoveAvailability.Available)
      {
        await PerformStepTransitionAsync(activeStepIndex - 1, WizardMoveKind.BackwardMove);
      }
    }

    public void StartWait()
    {
      ++isBusyCounter;
      RefreshIsBusy();
    }

    public void StopWait()
    {
      // Stopping without a matching StartWait fails this assertion.
      Assert.IsTrue(isBusyCounter != 0, "Cannot stop busy because no wait is issued.");
      --isBusyCounter;
      RefreshIsBusy();
    }

    private async Task PerformStepTransitionAsync(int nextStepIndex, WizardMoveKind moveKind)
    {
      Assert.IsTrue(isInitialized, "Wizard should be initialized before you can perform step moves.");
      Assert.IsTrue(!WasFinalized, "Wizard was already finished.");

      // These are declared outside the try so the catch block can log which steps were involved.
      IWizardStep prevStep = null;
      IWizardStep nextStep = null;
      try
      {
        // The busy counter stays raised for the whole transition and is lowered in finally,
        // including after an early return or a failure.
        StartWait();

        prevStep = GetElementByIndexOrDefault(CoreWizardSteps, activeStepIndex);
        // The step being left can veto the move by returning false, and the wizard then stays
        // where it is.
        if (prevStep != null && !await prevStep.OnStepLeavingAsync(moveKind))
          return;

        // A forward move from the final step does not advance. It marks the wizard finalized and
        // keeps the current index, and nextStep stays null so no step is entered.
        if (IsFinalStepMut.Value && moveKind == WizardMoveKind.ForwardMove)
        {
          WasFinalized = true;
          nextStepIndex = activeStepIndex;
        }
        else
        {
          nextStep = GetElementByIndexOrDefault(CoreWizardSteps, nextStepIndex);
        }
        
        // A step that asks to be skipped is passed over in the direction of the move.
        while (nextStep != null && await nextStep.OnBeforeStepEnterAsync(moveKind) == WizardStepEnterResult.SkipStep)
        {
          // For example, moving forward from step 1 when step 2 asks to be skipped lands on step
          // 3. Skipping backward past step 0 reaches -1, where no step is active.
          nextStepIndex += moveKind == WizardMoveKind.ForwardMove ? 1 : -1;
          nextStep = GetElementByIndexOrDefault(CoreWizardSteps, nextStepIndex);
        }

        // The index and move availability are updated before the leave and enter notifications, so
        // those handlers already see the new state.
        SetNewActiveStepByIndex(nextStepIndex);
        RefreshMoveAvailabilityAndIsFinal();

        if (prevStep != null)
          await prevStep.OnStepLeftAsync(moveKind);

        if (nextStep != null)
          await nextStep.OnAfterStepEnterAsync(moveKind);

        // The finalizer runs last, after the step being left has been notified.
        if (WasFinalized)
        {
          await WizardFinalizer.FinalizeAsync();
        }
      }
      catch (Exception exception)
      {
        // After an unexpected failure both moves are disabled with no matching enable. The failure
        // is logged with the source and target step keys and shown to the user in a popup.
        this.DisableNextPrevMoves();
        logger.Error($"Unable to perform wizard step transition. Source: {prevStep?.StepKey ?? "<no>"}, Target: {nextStep?.StepKey ?? "<no>"}.", exception);

        UserInteraction.ShowErrorPopup("Wizard", UnexpectedErrorDuringTransitionMessage, true);
      }
      finally
      {
        StopWait();
      }
    }

    private void RefreshIsBusy()
    {
      // The wizard counts as busy while any StartWait lacks its StopWait.
      isBusyMut.Value = isBusyCounter != 0;
    }

    private void RefreshMoveAvailabilityAndIsFinal()
    {
      // With 3 steps, index 2 is final; an empty step list counts as final as well.
      isFinalStepMut.Value = CoreWizardSteps.Count == 0 || activeStepIndex == CoreWizardSteps.Count - 1;

      var nextStepAvailability = MoveAvailability.Available;
      var prevStepAvailability = MoveAvailability.Available;

      // Once finalized, both moves become Invalid whatever the counters hold. Next otherwise stays
      // Available on the final step, which is how MoveToNextStepAsync reaches the finalize branch.
      if (WasFinalized)
      {
        nextStepAvailability = MoveAvailability.Invalid;
      }
      else if (nextStepDisabledCounter > 0 || WasFinalized)
      {
        nextStepAvailability = MoveAvailability.NotAvailable;
      }

      if (WasFinalized)
      {
        prevStepAvailability = MoveAvailability.Invalid;
      }
      else if (previousStepDisabledCounter > 0 || activeStepIndex <= 0)
      {
        // This branch also covers the first step and the state before any step (index 0 or -1),
        // where there is nothing to go back to.
        prevStepAvailability = MoveAvailability.NotAvailable;
      }

      nextStepAvailabilityMut.Value = nextStepAvailability;
      previousStepAvailabilityMut.Value = prevStepAvailability;
    }

    private void SetNewActiveStepByIndex(int nextStepIndex)
    {
      // Indexes from -1, meaning no active step, up to the last step are accepted. Any other index
      // throws, and the exception ends up in the transition's catch block.
      Assert.ArgumentCondition(nextStepIndex < CoreWizardSteps.Count && nextStepIndex >= -1, "nextStepIndex", "Index is out of boundaries.");
      activeStepIndex = nextStepIndex;
      // For -1 this publishes null as the active step.
      activeStepMut.Value = GetElementByIndexOrDefault(CoreWizardSteps, nextStepIndex);
    }

    [NotNull]
    private readonly MutableProperty<IWizardStepBasic> activeStepMut;

    [NotNull]
    private readonly MutableProperty<bool> isBusyMut;

    [NotNull]
    private readonly MutableProperty<bool> isFinalStepMut;

    [NotNull]
    private readonly ILogger logger;

    [NotNull]
    private readonly MutableProperty<MoveAvailability> nextStepAvailabilityMut;

    [NotNull]
    private readonly MutableProperty<MoveAvailability> previousStepAvailabilityMut;

    /// <summary>
    /// -1 until the first step is entered; otherwise an index into CoreWizardSteps.
    /// </summary>
    private int activeStepIndex;
    /// <summary>
    /// The counters are unsigned, and the asserts in the Enable and StopWait methods keep them from
    /// being decremented at zero.
    /// </summary>
    private uint isBusyCounter;
    private bool isInitialized;
    private uint nextStepDisabledCounter;
    private uint previousStepDisabledCounter;
  }
}
