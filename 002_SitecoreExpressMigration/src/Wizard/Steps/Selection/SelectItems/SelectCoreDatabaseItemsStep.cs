/*
 * Binds the generic database-items selection step to the core database. Its three captions come
 * from localization keys and DatabaseName is the core constant. It reads and writes its state
 * through the CoreDbContext slot of the shared selection context, and the core migration key
 * decides whether the migration counts as disabled. The constructor that takes only a group key
 * wires default collaborators, while the full constructor lets callers inject each one, for
 * example in tests.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems {
  /// <summary>
  /// Wizard step that selects items of the core database; the shared load, view and save flow
  /// lives in SelectDatabaseItemsStepBase, this class only supplies the database name, its context
  /// slot and its migration key.
  /// </summary>
  public class SelectCoreDatabaseItemsStep : SelectDatabaseItemsStepBase {
    /// <summary>
    /// Each of the three texts is translated on every read, not cached, so it follows the current
    /// localization service's answer at that moment.
    /// </summary>
    public override string Caption => LocalizationService.TranslateByKey("Wizard_Steps_SelectCoreDb_Caption");
    public override string ShortDescription => LocalizationService.TranslateByKey("Wizard_Steps_SelectCoreDb_ShortDescription");
    public override string Title => LocalizationService.TranslateByKey("Wizard_Steps_SelectCoreDb_Title");

    protected override string DatabaseName => Constants.CoreDatabaseName;

    private ILocalizationService LocalizationService { get; }

    /// <summary>
    /// The fixed step key "select_core_db_items" and all shared collaborators go to the base
    /// constructor; only the localization service is kept by this class.
    /// </summary>
    public SelectCoreDatabaseItemsStep(string groupKey, ILocalizationService localizationService, IDatabaseSelectionStepUIBuilder uiBuilder, IMigrationDisablerFactory migrationDisablerFactory, IItemOperationsStorage itemOperationsStorage, IDatabaseSelectionTreeDataSourceFactory dataSourceFactory, ISelectionToOperationStateConverter selectionToStateConverter)
      : base("select_core_db_items", groupKey, uiBuilder, migrationDisablerFactory, itemOperationsStorage, dataSourceFactory, selectionToStateConverter) {

      // Runs after the base constructor, so a null localization service is reported only once the
      // base has taken its own arguments.
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      LocalizationService = localizationService;
    }

    /// <summary>
    /// Fills every dependency with a default: services from ServiceLocator and fresh instances for
    /// the rest, with ItemOperationInfoReader serving as the selection-to-state converter.
    /// </summary>
    public SelectCoreDatabaseItemsStep(string groupKey)
      : this(groupKey,
        ServiceLocator.LocalizationService,
        new DbSelectionStepUIBuilder(),
        new MigrationDisablerFactory(),
        ServiceLocator.ItemOperationsStorage,
        new DatabaseSelectionTreeDataSourceFactory(),
        new ItemOperationInfoReader()
     ) {
    }

    /// <summary>
    /// Must name the same slot as SetStepContext, or a selection stored for this step would not be
    /// read back into it.
    /// </summary>
    protected override SelectionStepContext GetStepContext(SelectionAllStepsContext allStepsContext) {
      return allStepsContext.CoreDbContext;
    }

    /// <summary>
    /// A disabled core migration makes the base step show an empty data source instead of loading
    /// stored item records.
    /// </summary>
    protected override bool IsMigrationDisabled(IMigrationDisabler migrationDisabler) {
      return migrationDisabler.IsDisabled(KnownMigrationKeys.CoreDbMigration);
    }

    protected override void SetStepContext(SelectionAllStepsContext allStepsContext, SelectionStepContext context) {
      allStepsContext.CoreDbContext = context;
    }
  }
}
