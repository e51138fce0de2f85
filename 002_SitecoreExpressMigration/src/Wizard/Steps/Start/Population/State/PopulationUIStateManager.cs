/*
 * Maps population states onto a display state on the UI controller and onto locks on wizard
 * navigation. Two boolean mutable properties each hold a disposable navigation scope while they
 * are true: the in-progress flag disables both previous and next moves, and the error flag
 * disables next only. Each Set method sets the controller state first and then both flags.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
  using System;
  using Sitecore.ExpressMigration.Common;
  using Core.Diagnostics;
  using Core.Population;
  using Helpers;

  public class PopulationUIStateManager : IPopulationUIStateManager
  {
    private MutableProperty<bool> IsInErrorState
    {
      get;
    }

    private MutableProperty<bool> IsInProgressMut
    {
      get;
    }

    private IPopulationStepUIController UIController
    {
      get;
    }

    public PopulationUIStateManager(IWizardNavigationController navigationController, IPopulationStepUIController uiController)
    {
      Assert.ArgumentNotNull(navigationController, "navigationController");
      Assert.ArgumentNotNull(uiController, "uiController");

      this.UIController = uiController;

      this.IsInProgressMut = MutableProperty.FromValue(false);
      BindMutableStateToWizardState(this.IsInProgressMut, navigationController.EnterDisabledMovePrevNextScope);

      // Unlike the in-progress flag, this one starts as true.
      this.IsInErrorState = MutableProperty.FromValue(true);
      BindMutableStateToWizardState(this.IsInErrorState, navigationController.EnterDisabledMoveNextScope);
    }

    /// <summary>
    /// A true value enters the scope only when no token is held, so repeated true values do not
    /// stack scopes. A false value disposes the held token and clears it, and a repeated false does
    /// nothing.
    /// </summary>
    private static void BindMutableStateToWizardState(IReadOnlyMutableProperty<bool> mutableState, Func<IDisposable> wizardStateEnter)
    {
      IDisposable moveResumeToken = null;
      mutableState.OnValue(shouldBeBlocked =>
      {
        if (shouldBeBlocked)
        {
          moveResumeToken = moveResumeToken ?? wizardStateEnter();
          return;
        }

        moveResumeToken?.Dispose();
        moveResumeToken = null;
      });
    }

    public void Dispose()
    {
      // Clearing both flags releases any navigation scopes still held; the controller's display
      // state is left unchanged.
      this.IsInProgressMut.Value = false;
      this.IsInErrorState.Value = false;
    }

    public void SetFailed(string errorMessage)
    {
      this.UIController.SetToState(PopulationUIState.Error, errorMessage);

      this.IsInProgressMut.Value = false;
      this.IsInErrorState.Value = true;
    }

    public void SetFinished()
    {
      this.UIController.SetToState(PopulationUIState.Done);

      this.IsInProgressMut.Value = false;
      this.IsInErrorState.Value = false;
    }

    public void SetStarted(IPopulationStatusReader populationStatusReader)
    {
      Assert.ArgumentNotNull(populationStatusReader, "populationStatusReader");

      this.UIController.SetToState(PopulationUIState.InProgress, populationStatusReader);

      this.IsInProgressMut.Value = true;
      this.IsInErrorState.Value = false;
    }

    /// <summary>
    /// An interruption is treated like an error: next stays blocked and previous is allowed.
    /// </summary>
    public void SetWasInterrupted()
    {
      this.UIController.SetToState(PopulationUIState.WasInterrupted);

      this.IsInProgressMut.Value = false;
      this.IsInErrorState.Value = true;
    }
  }
}
