/*
 * Implements the wizard step where the user enters migration parameters. On entry it loads the
 * saved migration, or an empty one if none is stored, and asks the UI builder for a view and a UI
 * controller. On leaving it asks that controller for a validated migration, saves it, then builds
 * a migration context from it and places the context in StepsContext. OnBeforeStepEnterAsync must
 * run before OnStepLeavingAsync, because only the entry method sets UIController, and
 * CleanupStepAsync clears it again.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Migration.Context;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  [UsedImplicitly]
  public class SpecifyParametersStep : WizardStepBase
  {
    private const string LogTag = "SpecifyParameters step";

    [NotNull]
    private readonly ILocalizationService localizationService;

    [NotNull]
    private readonly ILogger logger;

    /// <summary>
    /// Supplies default builder, storage and context builder objects, and takes localization and
    /// logging from ServiceLocator, then delegates to the full constructor.
    /// </summary>
    public SpecifyParametersStep([NotNull] string groupKey)
      : this(groupKey, new SpecifyParametersStepUIBuilder(), new BackgroundMigrationStorage(), new MigrationContextBuilder(), ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public SpecifyParametersStep(
      [NotNull] string groupKey, 
      [NotNull] ISpecifyParametersStepUIBuilder uiBuilder, 
      [NotNull] IBackgroundMigrationStorage migrationStorage,
      [NotNull] IMigrationContextBuilder migrationContextBuilder,
      [NotNull] ILocalizationService localizationService, 
      [NotNull] ILogger logger)
      : base("start_specify_parameters_step", groupKey)
    {
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(migrationContextBuilder, nameof(migrationContextBuilder));
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.UIBuilder = uiBuilder;
      this.MigrationStorage = migrationStorage;
      this.MigrationContextBuilder = migrationContextBuilder;
      this.logger = logger;
      this.localizationService = localizationService;
    }

    public override string Caption
    {
      get
      {
        return this.localizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Caption");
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
        return this.localizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Title");
      }
    }
    [NotNull]
    private IMigrationContextBuilder MigrationContextBuilder { get; }
    [NotNull]
    private IBackgroundMigrationStorage MigrationStorage { get; }
    [NotNull]
    private ISpecifyParametersStepUIBuilder UIBuilder { get; }
    /// <summary>
    /// Holds a value only between OnBeforeStepEnterAsync and CleanupStepAsync; outside that window
    /// it is null.
    /// </summary>
    [CanBeNull]
    private ISpecifyParametersStepUIController UIController { get; set; }

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      // A null from storage means nothing has been saved, so an empty entity is used and the UI
      // always gets a migration to show.
      Migration migration = await this.MigrationStorage.GetAsync() ?? Migration.CreateEmptyEntity();

      // The step caption is passed so that the UI's popups are titled with it.
      var ui = await this.UIBuilder.CreateUIAsync(migration, this.WizardController.UserInteraction, this.Caption);
      this.UIController = ui.UIController;
      this.View.Value = ui.View;
      return WizardStepEnterResult.EnterStep;
    }

    public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      // Relies on OnBeforeStepEnterAsync having set UIController. An empty result makes the method
      // return false without saving anything or building a context.
      var result = await this.UIController.TryGetResult();
      if (!result.HasValue)
      {
        return false;
      }

      var migration = result.Value;
      Assert.IsNotNull(migration, "Returned migration should not be null.");

      // Saving comes before building the context, so the entered values are stored even when the
      // build below fails.
      await this.MigrationStorage.SaveAsync(migration);

      try
      {
        // The build runs on a pool thread through Task.Run. StepsContext.MigrationContext is
        // assigned only if the build succeeds.
        this.StepsContext.MigrationContext = await Task.Run(() =>
        {
          return this.MigrationContextBuilder.BuildMigrationContext(migration);
        });
      }
      catch (Exception e)
      {
        // On any exception the error is logged under LogTag, the user sees a localized popup, and
        // false is returned, so the previous MigrationContext is kept.
        this.logger.ErrorTagged(LogTag, "Unable to create MigrationContext based on entered values.", e);
        this.WizardController.UserInteraction.ShowErrorPopup(this.Title, this.localizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_UnableToCreateMigrationContext"), true);
        return false;
      }

      return true;
    }

    protected override Task CleanupStepAsync()
    {
      // Dropping the controller means the next entry creates a fresh UI through the builder.
      this.UIController = null;
      return base.CleanupStepAsync();
    }
  }
}
