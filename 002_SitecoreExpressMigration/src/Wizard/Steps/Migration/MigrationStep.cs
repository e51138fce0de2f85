/*
 * Wizard step that runs the migration. Before entry it sizes a message collector factory, builds a
 * migration manager off the UI thread, and builds the view and UI controller from that manager.
 * After entry it disables the previous and next moves and runs the migration in the background. On
 * success it stores the summary, re-enables moves and goes to the next step; on failure it logs
 * the exception and shows an error popup. OnBeforeStepEnterAsync has to run before the other two
 * overrides, because they use the manager, controller and factory it sets.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading.Tasks;
  using Core;
  using Core.Configuration;
  using Core.Diagnostics;
  using Core.Extensions;
  using Core.Globalization;
  using Core.Migration;
  using Helpers;
  using Migration.LimitedMessages;
  using Sitecore.ExpressMigration.Common.SyncContext;
  using Wizard.Steps.Common;
  public class MigrationStep : WizardStepBase
  {
    private readonly ILocalizationService localizationService;
    private readonly ILogger logger;
    /// <summary>
    /// Defaults to 20 in the constructor and is read only when the step is entered.
    /// </summary>
    private int numberOfMessagesToShow;
    /// <summary>
    /// Defaults to CurrentContextRunner; it is used to start the migration after entry.
    /// </summary>
    private ISyncContextRunner syncContextRunner;

    public override string Caption => this.localizationService.TranslateByKey("Wizard_Steps_Migration_Caption");

    public int NumberOfMessagesToShow
    {
      get => this.numberOfMessagesToShow;

      set
      {
        Assert.ArgumentInRange(value > 0, value, nameof(value), "Should be greater than zero.");
        this.numberOfMessagesToShow = value;
      }
    }

    public override string ShortDescription => null;

    public ISyncContextRunner SyncContextRunner
    {
      get => this.syncContextRunner;

      set
      {
        Assert.ArgumentNotNull(value, nameof(value));
        this.syncContextRunner = value;
      }
    }

    public override string Title => this.localizationService.TranslateByKey("Wizard_Steps_Migration_Title");

    /// <summary>
    /// Created on each entry and released in cleanup.
    /// </summary>
    private IMigrationMessagesCollectorFactoryEx MessagesCollectorFactoryEx { get; set; }

    private IUIMessagesCollectorFactoryFactory MessagesCollectorFactoryFactory { get; }

    private IMigrationManager MigrationManager { get; set; }

    private IMigrationManagerFactory MigrationManagerFactory { get; }

    private IMigrationStepUIBuilder UIBuilder { get; }

    private IMigrationStepUIController UIController { get; set; }

    [ExcludeFromCodeCoverage]
    public MigrationStep(
      string groupKey,
      IMigrationManagerFactory migrationManagerFactory,
      IUIMessagesCollectorFactoryFactory messagesCollectorFactoryFactory)
      : this(groupKey, new MigrationStepUIBuilder(), migrationManagerFactory, messagesCollectorFactoryFactory, ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public MigrationStep(
      string groupKey,
      IMigrationStepUIBuilder uiBuilder,
      IMigrationManagerFactory migrationManagerFactory,
      IUIMessagesCollectorFactoryFactory messagesCollectorFactoryFactory,
      ILocalizationService localizationService,
      ILogger logger)
      : base("wizard_migration_step", groupKey)
    {
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(migrationManagerFactory, nameof(migrationManagerFactory));
      Assert.ArgumentNotNull(messagesCollectorFactoryFactory, nameof(messagesCollectorFactoryFactory));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));
      this.UIBuilder = uiBuilder;
      this.MigrationManagerFactory = migrationManagerFactory;
      this.MessagesCollectorFactoryFactory = messagesCollectorFactoryFactory;
      this.localizationService = localizationService;
      this.logger = logger;
      this.syncContextRunner = new CurrentContextRunner();
      this.numberOfMessagesToShow = 20;
    }

    public override Task OnAfterStepEnterAsync(WizardMoveKind moveKind)
    {
      // The scope is disposed only on the success path below.
      IDisposable resumeMoves = this.WizardController.EnterDisabledMovePrevNextScope();
      this.SyncContextRunner.RunAsync(
        async () =>
        {
          var autoMoveNext = false;
          try
          {
            // Copied into a local so that the Task.Run delegate keeps this manager even if cleanup
            // clears the property.
            IMigrationManager migrationManager = this.MigrationManager;
            // ConfigureAwait(true) returns to the captured context before StepsContext and
            // WizardController are touched.
            this.StepsContext.MigrationSummary = await Task.Run(() => migrationManager.RunMigration()).ConfigureAwait(true);
            autoMoveNext = true;
            // Re-enables moves before the automatic move to the next step.
            resumeMoves.Dispose();
          }
          catch (Exception ex)
          {
            this.logger.Error("Migration failed with exception.", ex);
            this.WizardController.UserInteraction.ShowErrorPopup(
              null,
              this.localizationService.TranslateByKey("Wizard_Steps_Migration_UnexpectedlyFailedErrorFormat").FormatWith(ex.Message),
              true);
          }

          // The move sits outside the try block, so a failure while moving is not reported as a
          // migration failure.
          if (autoMoveNext)
          {
            await this.WizardController.MoveToNextStepAsync().ConfigureAwait(true);
          }
        });
      // Returns at once; the migration keeps running in the background.
      return TaskUtil.CompletedTask;
    }

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      Assert.IsNotNull(this.StepsContext.MigrationContext, "Migration context should be initialized at this stage.");
      // Collectors made from this factory keep NumberOfMessagesToShow messages each.
      this.MessagesCollectorFactoryEx = this.MessagesCollectorFactoryFactory.Create(this.NumberOfMessagesToShow);
      // Creating the manager runs on the thread pool, and the rest of the method resumes on the
      // captured context.
      IMigrationManager migrationManager = await Task.Run(
        () => this.MigrationManagerFactory.CreateMigrationManager(this.StepsContext.MigrationContext, this.MessagesCollectorFactoryEx, true)).ConfigureAwait(true);
      this.MigrationManager = migrationManager;
      var stepUI = this.UIBuilder.BuildUI(migrationManager);
      this.UIController = stepUI.UIController;
      this.View.Value = stepUI.View;
      // The base class is called only after the view and controller have been set.
      WizardStepEnterResult stepEnterResult = await base.OnBeforeStepEnterAsync(moveKind).ConfigureAwait(true);
      return stepEnterResult;
    }

    protected override Task CleanupStepAsync()
    {
      this.MigrationManager = null;
      this.UIController.Dispose();
      this.UIController = null;
      // Tells the collectors' background runner to stop its performance mode, where that applies.
      this.MessagesCollectorFactoryEx.DisablePerformanceMode();
      this.MessagesCollectorFactoryEx = null;
      return base.CleanupStepAsync();
    }
  }
}
