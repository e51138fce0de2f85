/*
 * Drives the population phase of the wizard. On entry it builds a fresh view and controller,
 * subscribes to the controller's re-population request, and creates a state manager bound to that
 * controller. After entry it may start population at once, using the migration context the earlier
 * steps stored. RunPopulationAsync is the shared path for both the automatic start and a
 * user-triggered re-run: it tells the state manager that population began, runs the optional clear
 * and the population manager on a thread-pool task, then reports done or failed. The state manager
 * and UI controller exist only between OnBeforeStepEnterAsync and CleanupStepAsync.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Sitecore.ExpressMigration.Common.SyncContext;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Migration.Context;
using Sitecore.ExpressMigration.Core.Population;
using Sitecore.ExpressMigration.Wizard.Steps.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
  public class PopulationStep : WizardStepBase
  {
    /// <summary>
    /// Tag passed to every log call in this class so its messages can be grouped.
    /// </summary>
    private const string LogTag = "Population step";

    private readonly ILocalizationService localizationService;

    [NotNull]
    private readonly ILogger logger;

    /// <summary>
    /// Runs the automatic population started after entry; starts as a CurrentContextRunner and can
    /// be replaced through SyncContextRunner.
    /// </summary>
    [NotNull]
    private ISyncContextRunner syncContextRunner;

    #region Step texts

    public override string Caption
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_Population_Caption");
      }
    }

    public override string ShortDescription
    {
      get { return null; }
    }

    public ISyncContextRunner SyncContextRunner
    {
      get
      {
        return this.syncContextRunner;
      }
      set
      {
        // A null runner is refused so OnAfterStepEnterAsync can call it without a check.
        Assert.ArgumentNotNull(value, "value");
        this.syncContextRunner = value;
      }
    }
    public override string Title
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_Population_Title");
      }
    }
    #endregion

    private IMigrationContextBuilder MigrationContextBuilder { get; }

    private IBackgroundMigrationStorage MigrationStorage { get; }

    private Core.Population.IPopulationManager PopulationManager { get; }

    /// <summary>
    /// Created on each entry in OnBeforeStepEnterAsync and set back to null in CleanupStepAsync; it
    /// is null outside that window.
    /// </summary>
    private IPopulationStateManager PopulationStateManager { get; set; }

    private IPopulationStateManagerFactory PopulationStateManagerFactory { get; }

    private IPopulationStatusTrackerFactory PopulationStatusTrackerFactory { get; }

    private IPopulationStepUIBuilder UIBuilder { get; }

    /// <summary>
    /// Kept only so CleanupStepAsync can dispose it; null until OnBeforeStepEnterAsync runs and
    /// again after cleanup.
    /// </summary>
    [CanBeNull]
    private IPopulationStepUIController UIController { get; set; }


    /// <summary>
    /// The runner is not a parameter here; it always starts as CurrentContextRunner and is changed
    /// through the SyncContextRunner property.
    /// </summary>
    public PopulationStep(string groupKey,
      IPopulationStepUIBuilder uiBuilder,
      Core.Population.IPopulationManager populationManager,
      IPopulationStateManagerFactory populationStateManagerFactory,
      IPopulationStatusTrackerFactory populationStatusTrackerFactory,
      IBackgroundMigrationStorage migrationStorage,
      IMigrationContextBuilder migrationContextBuilder,
      ILocalizationService localizationService,
      ILogger logger)
      : base("wizard_population_step", groupKey)
    {
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(populationManager, nameof(populationManager));
      Assert.ArgumentNotNull(populationStateManagerFactory, nameof(populationStateManagerFactory));
      Assert.ArgumentNotNull(populationStatusTrackerFactory, nameof(populationStatusTrackerFactory));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(migrationContextBuilder, nameof(migrationContextBuilder));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.UIBuilder = uiBuilder;
      this.PopulationManager = populationManager;
      this.PopulationStateManagerFactory = populationStateManagerFactory;
      this.localizationService = localizationService;
      this.PopulationStatusTrackerFactory = populationStatusTrackerFactory;
      this.MigrationStorage = migrationStorage;
      this.MigrationContextBuilder = migrationContextBuilder;
      this.logger = logger;

      this.syncContextRunner = new CurrentContextRunner();
    }

    /// <summary>
    /// Overload that creates default implementations for every collaborator and takes the shared
    /// localization service and logger from ServiceLocator.
    /// </summary>
    public PopulationStep(string groupKey, Core.Population.IPopulationManager populationManager)
      : this(groupKey, new PopulationStepUIBuilder(), populationManager, new PopulationStateManagerFactory(), new PopulationStatusTrackerFactory(), new BackgroundMigrationStorage(), new MigrationContextBuilder(), ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    /// <summary>
    /// Requires OnBeforeStepEnterAsync to have created the state manager. When that manager asks
    /// for an automatic start, population runs with the context already on StepsContext, wrapped as
    /// a fixed source, and moves to the next step on success. The runner call is not awaited, so
    /// the base handler runs without waiting for population to end.
    /// </summary>
    public override async Task OnAfterStepEnterAsync(WizardMoveKind moveKind)
    {
      Assert.IsNotNull(this.PopulationStateManager, $"{nameof(this.PopulationStateManager)} != null");
      if (this.PopulationStateManager.StartPopulationAutomatically)
      {
        var migrationContext = this.StepsContext.MigrationContext;
        Assert.IsNotNull(migrationContext, $"{nameof(migrationContext)} != null");
        var migrationContextSource = new Core.Population.FixedPopulationMigrationContextSource(migrationContext);

        this.SyncContextRunner.RunAsync(async () => { await this.RunPopulationAsync(true, migrationContextSource); });
      }

      await base.OnAfterStepEnterAsync(moveKind);
    }

    /// <summary>
    /// Builds a new view and controller on each entry and hooks the re-population event. It creates
    /// the state manager from the wizard controller and that UI controller. The asserts below
    /// require that the previous entry's manager was cleared by CleanupStepAsync.
    /// </summary>
    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      MigrationContext migrationContext = this.StepsContext.MigrationContext;
      Assert.IsNotNull(migrationContext, "Migration context should be initialized by the previous steps.");

      WizardStepUI<IPopulationStepUIController> uiResult = this.UIBuilder.BuildUI();
      uiResult.UIController.OnRePopulateTriggered += this.OnRePopulationTriggeredAsync;
      this.UIController = uiResult.UIController;

      Assert.IsTrue(this.PopulationStateManager == null, $"{this.PopulationStateManager} == null");
      Assert.IsTrue(this.PopulationStateManager == null, $"{nameof(this.PopulationStateManager)} should be null at this moment.");
      this.PopulationStateManager = this.PopulationStateManagerFactory.Create(this.WizardController, uiResult.UIController);

      this.View.Value = uiResult.View;

      return await base.OnBeforeStepEnterAsync(moveKind);
    }

    /// <summary>
    /// Disposes the state manager before the UI controller and nulls both, so the next entry can
    /// create fresh ones. Both must exist, so cleanup is only valid after an entry.
    /// </summary>
    protected override Task CleanupStepAsync()
    {
      Assert.IsNotNull(this.PopulationStateManager, $"{nameof(this.PopulationStateManager)} != null");
      this.PopulationStateManager.Dispose();
      this.PopulationStateManager = null;

      Assert.IsNotNull(this.UIController, $"{nameof(this.UIController)} should be initialized in {nameof(this.OnBeforeStepEnterAsync)}");
      this.UIController.Dispose();
      this.UIController = null;


      return base.CleanupStepAsync();
    }

    /// <summary>
    /// Runs on a thread-pool task started by RunPopulationAsync. When cleanup is required, the
    /// population manager is cleared and a warning is logged before Run; otherwise Run is called
    /// directly.
    /// </summary>
    private void DoPopulationInBackground(bool cleanupRequired,
      IPopulationStatusTracker populationStatusTracker,
      Core.Population.IPopulationMigrationContextSource migrationContextSource)
    {
      if (cleanupRequired)
      {
        this.logger.WarnTagged(LogTag, "Database cleanup triggered. Note, that could lead to lost information about already processed items.");
        this.PopulationManager.Clear();
      }

      this.PopulationManager.Run(migrationContextSource, populationStatusTracker);
    }

    /// <summary>
    /// Handles the view's re-population request. It reloads the stored migration, wraps it in a
    /// transient source built through the migration context builder, and runs population without
    /// moving to the next step afterwards.
    /// </summary>
    private async Task OnRePopulationTriggeredAsync(object sender, EventArgs e)
    {
      var migration = await this.MigrationStorage.GetAsync();
      var migrationContextSource = new Core.Population.TransientPopulationMigrationContextSource(this.MigrationContextBuilder, migration);

      await this.RunPopulationAsync(false, migrationContextSource);
    }

    /// <summary>
    /// The state manager is copied to a local, so the same instance receives the start, done and
    /// failed calls even if the property is cleared while population runs.
    /// </summary>
    private async Task RunPopulationAsync(bool moveToNextStepAutomatically, Core.Population.IPopulationMigrationContextSource migrationContextSource)
    {
      var populationSucceeded = false;
      var populationStateManager = this.PopulationStateManager;

      Assert.IsNotNull(populationStateManager, $"{nameof(populationStateManager)} != null - it should be assigned in the {nameof(this.OnBeforeStepEnterAsync)} method.");

      try
      {
        this.logger.InfoTagged(LogTag, "Population started.");

        var populationStatusTracker = this.PopulationStatusTrackerFactory.Create();
        // CleanupRequired is read after StartPopulationAsync returns and copied into a local
        // before the background task starts.
        await populationStateManager.StartPopulationAsync(populationStatusTracker);
        var cleanupRequired = populationStateManager.CleanupRequired;
        // The blocking Clear and Run calls go to the thread pool so the calling context is not
        // held while they run. Exceptions thrown by them surface at this await and reach the catch
        // below.
        await Task.Run(() => { this.DoPopulationInBackground(cleanupRequired, populationStatusTracker, migrationContextSource); });

        // Set before PopulationDoneAsync. If that call throws, the failure is still logged and
        // reported, but the flag stays true.
        populationSucceeded = true;

        this.logger.InfoTagged(LogTag, "Population finished.");

        await populationStateManager.PopulationDoneAsync();
      }
      catch (Exception ex)
      {
        // Any exception, including one from the state manager or status tracker factory, is logged
        // and passed to PopulationFailedAsync, and is not rethrown.
        this.logger.ErrorTagged(LogTag, "Population failed with exception.", ex);
        await populationStateManager.PopulationFailedAsync(ex);
      }

      // Moves on only when the run completed and the caller asked for it. For example, a
      // re-population passes false and leaves the user on this step even after success.
      if (populationSucceeded & moveToNextStepAutomatically)
      {
        this.logger.InfoTagged(LogTag, "Population finished. Moving automatically to the next step.");
        await this.WizardController.MoveToNextStepAsync();
      }
    }
  }
}
