/*
 * Builds one PopulationStateManager per Create call from a new persistent state manager and a new
 * UI state manager tied to the given navigation and UI controllers. One exception formatter, fixed
 * at construction, is shared by every manager this factory creates.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
  using Core.Diagnostics;
  using Core.Population.Persistence;


  public class PopulationStateManagerFactory : IPopulationStateManagerFactory
  {
    private IExceptionFormatter exceptionFormatter;
    private IPopulationPersistentStateManagerFactory persistentStateFactory;
    private IPopulationUIStateManagerFactory uiStateManagerFactory;

    /// <summary>
    /// Uses the default UI and persistent factories and a new ExceptionFormatter.
    /// </summary>
    public PopulationStateManagerFactory()
      : this(new PopulationUIStateManagerFactory(), new PopulationPersistentStateManagerFactory(), new ExceptionFormatter())
    {
      
    }

    public PopulationStateManagerFactory(IPopulationUIStateManagerFactory uiStateManagerFactory, IPopulationPersistentStateManagerFactory persistentStateFactory, IExceptionFormatter exceptionFormatter)
    {
      Assert.ArgumentNotNull(uiStateManagerFactory, "uiStateManagerFactory");
      Assert.ArgumentNotNull(persistentStateFactory, "persistentStateFactory");
      Assert.ArgumentNotNull(exceptionFormatter, "exceptionFormatter");

      this.uiStateManagerFactory = uiStateManagerFactory;
      this.persistentStateFactory = persistentStateFactory;
      this.exceptionFormatter = exceptionFormatter;
    }

    public IPopulationStateManager Create(IWizardNavigationController navigationController, IPopulationStepUIController uiController)
    {
      // A separate persistent state manager is created on each call; this factory keeps no manager
      // between calls.
      IPopulationPersistentStateManager persistentStateManager = this.persistentStateFactory.Create();

      IPopulationUIStateManager uiStateManager = this.uiStateManagerFactory.Create(navigationController, uiController);

      // The constructor immediately applies the persisted state to the new UI manager, so the UI
      // reflects earlier runs as soon as Create returns.
      return new PopulationStateManager(persistentStateManager, uiStateManager, this.exceptionFormatter);
    }
  }
}
