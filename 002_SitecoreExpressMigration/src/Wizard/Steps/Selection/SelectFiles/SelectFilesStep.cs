/*
 * Shows the file selection tree in the wizard. On entry it reuses a view already cached in the
 * shared selection context. Otherwise it checks on a worker thread whether files migration is
 * disabled, loads file and directory operations, and builds a tree data source and view. It caches
 * the view with a cleanup delegate that flushes changed selections into file operations storage,
 * so selections are written when the shared context is disposed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  /// <summary>
  /// Wizard step for choosing which files and folders to migrate. It builds its view once per
  /// selection session and reuses it on later entries until leaving the selection steps (a backward
  /// move from here, a forward move from the last selection step) discards the shared selection
  /// context.
  /// </summary>
  public class SelectFilesStep : SelectionStepBase
  {
    /// <summary>
    /// Default wiring from ServiceLocator and fresh concrete helpers; the FileOperationInfoReader
    /// also serves as the selection-to-state converter.
    /// </summary>
    public SelectFilesStep([NotNull] string groupKey)
        : this(groupKey,
              ServiceLocator.LocalizationService,
              ServiceLocator.FileOperationsStorage,
              new FilesSelectionStepUIBuilder(),
              new MigrationDisablerFactory(),
              new FilesSelectionTreeDataSourceFactory(),
              new DirectoryOperationsResolver(),
              new FileOperationInfoReader()
          ){}

    public SelectFilesStep(
      [NotNull] string groupKey,
      [NotNull] ILocalizationService localizationService,
      [NotNull] IFileOperationsStorage fileOperationsStorage,
      [NotNull] IFileSelectionStepUIBuilder uiBuilder,
      [NotNull] IMigrationDisablerFactory migrationDisablerFactory,
      [NotNull] IFilesSelectionTreeDataSourceFactory dataSourceFactory,
      [NotNull] IDirectoryOperationsResolver directoryOperationsResolver,
      [NotNull] ISelectionToOperationStateConverter selectionToStateConverter)
        : base("select_files", groupKey, selectionToStateConverter)
    {
      // The converter is checked by the base constructor.
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(fileOperationsStorage, nameof(fileOperationsStorage));
      Assert.ArgumentNotNull(uiBuilder, nameof(uiBuilder));
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
      Assert.ArgumentNotNull(dataSourceFactory, nameof(dataSourceFactory));
      Assert.ArgumentNotNull(directoryOperationsResolver, nameof(directoryOperationsResolver));
      LocalizationService = localizationService;
      FileOperationsStorage = fileOperationsStorage;
      UIBuilder = uiBuilder;
      MigrationDisablerFactory = migrationDisablerFactory;
      DataSourceFactory = dataSourceFactory;
      DirectoryOperationsResolver = directoryOperationsResolver;
    }

    /// <summary>
    /// Caption and labels are looked up by resource key on each read.
    /// </summary>
    public override string Caption => LocalizationService.TranslateByKey("Wizard_Steps_SelectFiles_Caption");

    public override string MoveNextLabelOverride => LocalizationService.TranslateByKey("Wizard_Steps_SelectFiles_NextButtonLabel");

    public override string ShortDescription => LocalizationService.TranslateByKey("Wizard_Steps_SelectFiles_ShortDescription");

    public override string Title => LocalizationService.TranslateByKey("Wizard_Steps_SelectFiles_Title");

    private IFilesSelectionTreeDataSourceFactory DataSourceFactory { get; }

    private IDirectoryOperationsResolver DirectoryOperationsResolver { get; }

    private IFileOperationsStorage FileOperationsStorage { get; }

    private ILocalizationService LocalizationService { get; }

    private IMigrationDisablerFactory MigrationDisablerFactory { get; }

    private IFileSelectionStepUIBuilder UIBuilder { get; }

    public override async Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      await base.OnBeforeStepEnterAsync(moveKind);
      var migrationContext = StepsContext.MigrationContext;
      // Requires an earlier step to have set the migration context; it supplies the source
      // locations used below.
      Assert.IsNotNull(migrationContext, "Migration context should be initialized at this stage.");
      // Created lazily when absent so this step can be entered first.
      if (StepsContext.SelectionAllStepsContext == null)
      {
        StepsContext.SelectionAllStepsContext = new SelectionAllStepsContext();
      }

      var stepsContext = StepsContext.SelectionAllStepsContext;
      // A cached view means the tree was already built in this session; reusing it keeps the
      // user's pending selections and skips reloading.
      var viewOnlyContext = stepsContext.FilesContext?.View;
      if (viewOnlyContext != null)
      {
        View.Value = viewOnlyContext;
        return WizardStepEnterResult.EnterStep;
      }

      var locationInfo = new LocationInfo(migrationContext.Source.Locations.Providers);
      // Runs on the thread pool so the storage-backed check does not block the calling thread.
      var migrationDisabled = await Task.Run(
          () => MigrationDisablerFactory.CreateStorageBasedDisabler().IsDisabled(KnownMigrationKeys.FilesMigration));
      var treeDataSource = await CreateInitializedDataSourceAsync(migrationDisabled, locationInfo);
      var uiView = UIBuilder.BuildView(migrationDisabled, treeDataSource, WizardController);

      // The delegate captures this treeDataSource, so disposal flushes exactly the tree the user
      // edited.
      stepsContext.FilesContext = new
        SelectionStepContext(
          uiView,
          async () => { await FlushChangesAsync(treeDataSource, FileOperationsStorage); });

      View.Value = uiView;
      return WizardStepEnterResult.EnterStep;
    }

    public override async Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      // Only a backward move disposes here, which runs the cleanup of every cached step context
      // (for this step, the flush) and drops the cached views; a forward move keeps the context.
      if (moveKind == WizardMoveKind.BackwardMove && StepsContext.SelectionAllStepsContext != null)
      {
        await StepsContext.SelectionAllStepsContext.DisposeAsync();
        StepsContext.SelectionAllStepsContext = null;
      }

      // The base leave check runs after disposal and its result is returned as is.
      var retVal = await base.OnStepLeavingAsync(moveKind);
      return retVal;
    }

    private async Task<IChangeTrackingTreeDataSource> CreateInitializedDataSourceAsync(
      bool migrationDisabled,
      LocationInfo locationInfo)
    {
      // Disabled migration skips loading entirely and shows a null source.
      if (migrationDisabled)
      {
        return DataSourceFactory.CreateNullSource();
      }

      var fileOperations = await Task.Run(
          () =>
          {
            // Reads all file operations lazily in exclusive query mode and resolves them into file
            // and directory operations for the given locations, all on a worker thread.
            var allOperations = FileOperationsStorage.GetAllLazy(QueryConcurrencyMode.Exclusive);
            return DirectoryOperationsResolver.GetFileAndDirectoryOperations(allOperations, locationInfo);
          });

      var dataSource = await DataSourceFactory.CreateSourceAsync(fileOperations, locationInfo);
      return dataSource;
    }
  }
}
