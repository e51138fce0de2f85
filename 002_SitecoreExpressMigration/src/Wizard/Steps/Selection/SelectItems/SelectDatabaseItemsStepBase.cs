/*
 * Base for wizard steps that let the user pick the items of one database for migration. On
 * entering, a step reuses the view cached in the shared SelectionAllStepsContext. If there is
 * none, it checks whether migration of its database is disabled and builds a tree data source from
 * the stored item operations, or a null source when disabled. It then builds the view and caches
 * it with a callback that flushes the tree's changes back to the operations storage. Subclasses
 * supply the database name, the slot of the shared context that holds their step context and the
 * check for whether their migration is disabled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems {
  public abstract class SelectDatabaseItemsStepBase : SelectionStepBase {
    protected abstract string DatabaseName { get; }

    protected abstract SelectionStepContext GetStepContext(SelectionAllStepsContext allStepsContext);
    protected abstract bool IsMigrationDisabled(IMigrationDisabler migrationDisabler);
    protected abstract void SetStepContext(SelectionAllStepsContext allStepsContext, SelectionStepContext context);

    protected IDatabaseSelectionTreeDataSourceFactory DataSourceFactory { get; }
    protected IItemOperationsStorage ItemOperationsStorage { get; }
    protected IDatabaseSelectionStepUIBuilder UIBuilder { get; }

    private IMigrationDisablerFactory MigrationDisablerFactory { get; }

    protected SelectDatabaseItemsStepBase(string stepKey, string groupKey, IDatabaseSelectionStepUIBuilder uiBuilder, IMigrationDisablerFactory migrationDisablerFactory, IItemOperationsStorage itemOperationsStorage, IDatabaseSelectionTreeDataSourceFactory dataSourceFactory, ISelectionToOperationStateConverter selectionToStateConverter)
      : base(stepKey, groupKey, selectionToStateConverter) {

      Assert.ArgumentNotNull(dataSourceFactory, nameof(dataSourceFactory));
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
      Assert.ArgumentNotNull(itemOperationsStorage, nameof(itemOperationsStorage));

      UIBuilder = uiBuilder;
      MigrationDisablerFactory = migrationDisablerFactory;
      ItemOperationsStorage = itemOperationsStorage;
      DataSourceFactory = dataSourceFactory;
    }

    /// <summary>
    /// Requires StepsContext.MigrationContext to be set and asserts otherwise.
    /// </summary>
    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind) {
      await base.OnBeforeStepEnterAsync(moveKind);

      var context = StepsContext.MigrationContext;
      Assert.IsNotNull(context, "Migration context should be initialized at this stage.");

      // Created lazily by whichever selection step is entered first, then shared by all of them.
      var selectionStepsCache = StepsContext.SelectionAllStepsContext;
      if(selectionStepsCache == null) {
        StepsContext.SelectionAllStepsContext = selectionStepsCache = new SelectionAllStepsContext();
      }

      var selectionStepContext = GetStepContext(selectionStepsCache);

      // Re-entering a step that was already visited shows its cached view and keeps its selection
      // instead of reloading from storage.
      if(selectionStepContext != null) {
        View.Value = selectionStepContext.View;
        return WizardStepEnterResult.EnterStep;
      }

      // The disabled check runs on a worker thread through Task.Run.
      var isMigrationDisabled = await Task.Run(() => IsMigrationDisabled(MigrationDisablerFactory.CreateStorageBasedDisabler()));
      var treeDataSource = await CreateInitializedDataSourceAsync(isMigrationDisabled);

      var view = UIBuilder.BuildView(isMigrationDisabled, DatabaseName, treeDataSource, WizardController);
      View.Value = view;

      // The callback writes the tree's pending changes to ItemOperationsStorage when the cached
      // context invokes it, for example when SelectionAllStepsContext is disposed on a forward
      // move.
      SetStepContext(selectionStepsCache, new SelectionStepContext(view, async () => {
        await FlushChangesAsync(treeDataSource, ItemOperationsStorage);
      }));

      return WizardStepEnterResult.EnterStep;
    }

    private async Task<IChangeTrackingTreeDataSource> CreateInitializedDataSourceAsync(bool isMigrationDisabled) {
      // A disabled database gets the null source, and its operations are never read.
      if(isMigrationDisabled) {
        return DataSourceFactory.CreateNullDataSource();
      }

      // Operations are queried lazily in exclusive concurrency mode on a worker thread; the data
      // source factory consumes them while it initializes the source.
      IEnumerable<ItemOperation> itemOperations = await Task.Run(() =>
        ItemOperationsStorage.GetAllLazy(DatabaseName, QueryConcurrencyMode.Exclusive));

      var result = await DataSourceFactory.CreateDataSourceAsync(itemOperations);
      return result;
    }
  }
}
