/*
 * Keeps population state in two places, a persistent store and a UI state manager, and moves them
 * together. At construction it reads the persisted flags to restore the UI. Each later transition
 * (start, done, failed) updates the UI synchronously on the caller and then writes the persistent
 * state in a thread-pool task. Disposal disposes only the UI manager, and only once.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
  using System;
  using System.Threading.Tasks;
  using Core.Diagnostics;
  using Core.Population;
  using Core.Population.Persistence;

  public class PopulationStateManager : IPopulationStateManager
  {
    private bool isDisposed;

    /// <summary>
    /// True whenever any earlier run is recorded, whatever its outcome.
    /// </summary>
    public bool CleanupRequired
    {
      get
      {
        return this.PersistentStateManager.WasAlreadyRun;
      }
    }

    /// <summary>
    /// Starts automatically when population never ran or when a re-run is flagged.
    /// </summary>
    public bool StartPopulationAutomatically
    {
      get
      {
        return !this.PersistentStateManager.WasAlreadyRun
          || this.PersistentStateManager.RePopulationRequired;
      }
    }

    private IExceptionFormatter ExceptionFormatter
    {
      get;
    }

    private IPopulationPersistentStateManager PersistentStateManager
    {
      get;
    }
    
    private IPopulationUIStateManager UIStateManager
    {
      get;
    }

    public PopulationStateManager(IPopulationPersistentStateManager persistentStateManager, IPopulationUIStateManager uiStateManager, IExceptionFormatter exceptionFormatter)
    {
      Assert.ArgumentNotNull(persistentStateManager, "persistentStateManager");
      Assert.ArgumentNotNull(uiStateManager, "uiStateManager");
      Assert.ArgumentNotNull(exceptionFormatter, "exceptionFormatter");

      this.PersistentStateManager = persistentStateManager;
      this.UIStateManager = uiStateManager;
      this.ExceptionFormatter = exceptionFormatter;

      this.SetInitialState();
    }

    public void Dispose()
    {
      if (this.isDisposed)
      {
        return;
      }

      // The flag is set before disposing, so repeated Dispose calls return early.
      this.isDisposed = true;

      this.UIStateManager.Dispose();
    }

    public async Task PopulationDoneAsync()
    {
      this.UIStateManager.SetFinished();

      await Task.Run(() => this.PersistentStateManager.SetFinished());
    }

    public async Task PopulationFailedAsync(Exception exception)
    {
      // The same short report is shown in the UI and stored persistently.
      string errorMessage = this.ExceptionFormatter.ToShortReport(exception);
      this.UIStateManager.SetFailed(errorMessage);

      await Task.Run(() => this.PersistentStateManager.SetFailed(errorMessage));
    }

    public async Task StartPopulationAsync(IPopulationStatusReader populationStatusReader)
    {
      Assert.ArgumentNotNull(populationStatusReader, "populationStatusReader");

      this.UIStateManager.SetStarted(populationStatusReader);

      await Task.Run(() => this.PersistentStateManager.SetInProgress());
    }

    /// <summary>
    /// Checks Finished, then InProgress, then Failed, and the first match wins; if both InProgress
    /// and Failed are true, the UI shows an interruption. If none is set, the UI manager is left as
    /// constructed.
    /// </summary>
    private void SetInitialState()
    {
      if (this.PersistentStateManager.Finished)
      {
        this.UIStateManager.SetFinished();
        return;
      }

      if (this.PersistentStateManager.InProgress)
      {
        this.UIStateManager.SetWasInterrupted();
        return;
      }

      if (this.PersistentStateManager.Failed)
      {
        this.UIStateManager.SetFailed(this.PersistentStateManager.LastError);
      }
    }
  }
}
