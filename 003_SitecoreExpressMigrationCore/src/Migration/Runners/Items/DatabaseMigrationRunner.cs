/*
 * Migrates the items of one named database by running the MigrateItems pipeline with the source
 * and target item providers, the locations, the template info providers and both operation
 * storages. Progress comes from the item-operations storage, filtered by database name.
 * InitializeStatus caches the Queued count before the base class reads it. IsMigrationFinished
 * then reuses that cached count, so the order Initialize keeps, status before the finished check,
 * matters here. A database with nothing queued is treated as already finished, whatever status was
 * persisted. The core and master factories create instances that differ only in key, database
 * name, title key and providers.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Items
{
  public class DatabaseMigrationRunner : MigrationRunnerBase
  {
    /// <summary>
    /// Number of queued item operations for this database, set only by InitializeStatus and zero
    /// until then.
    /// </summary>
    private ulong totalToProcessCached;

    protected override string AlreadyFinishedMessageKey => "MigrationRunner_Database_AlreadyFinishedMessage";
    /// <summary>
    /// Set from the constructor, so one class can show different titles for core and master.
    /// </summary>
    protected override string TitleKey { get; }
    /// <summary>
    /// Database name used to filter item operations and passed to the pipeline.
    /// </summary>
    private string Database { get; }
    private IFileOperationsStorage FileOperationsStorage { get; }
    private IItemOperationsStorage ItemOperationsStorage { get; }
    private IPipelineService PipelineService { get; }
    private IReadonlyItemDataProvider SourceItemDataProvider { get; }
    private ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> SourceLocations { get; }
    private ITemplateInfoProvider SourceTemplateInfoProvider { get; }
    private SitecoreVersion SourceVersion { get; }
    private IItemDataProvider TargetItemDataProvider { get; }
    private ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> TargetLocations { get; }
    public ITemplateInfoProvider TargetTemplateInfoProvider { get; }

    /// <summary>
    /// Full constructor; every argument except key, localization and logger is checked here, and
    /// those three are checked by the base constructor.
    /// </summary>
    public DatabaseMigrationRunner(
      string key,
      string database,
      string titleLocalizationKey,
      IReadonlyItemDataProvider sourceItemDataProvider,
      IItemDataProvider targetItemDataProvider,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> sourceLocations,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> targetLocations,
      SitecoreVersion sourceVersion,
      ITemplateInfoProvider sourceTemplateInfoProvider,
      ITemplateInfoProvider targetTemplateInfoProvider,
      IItemOperationsStorage itemOperationsStorage,
      IFileOperationsStorage fileOperationsStorage,
      IPipelineService pipelineService,
      ILocalizationService localizationService,
      ILogger logger) : base(key, localizationService, logger)
    {
      Assert.ArgumentNotNull(database, nameof(database));
      Assert.ArgumentNotNull(titleLocalizationKey, nameof(titleLocalizationKey));
      Assert.ArgumentNotNull(sourceItemDataProvider, nameof(sourceItemDataProvider));
      Assert.ArgumentNotNull(targetItemDataProvider, nameof(targetItemDataProvider));
      Assert.ArgumentNotNull(sourceLocations, nameof(sourceLocations));
      Assert.ArgumentNotNull(targetLocations, nameof(targetLocations));
      Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
      Assert.ArgumentNotNull(sourceTemplateInfoProvider, nameof(sourceTemplateInfoProvider));
      Assert.ArgumentNotNull(itemOperationsStorage, nameof(itemOperationsStorage));
      Assert.ArgumentNotNull(fileOperationsStorage, nameof(fileOperationsStorage));
      Assert.ArgumentNotNull(targetTemplateInfoProvider, nameof(targetTemplateInfoProvider));
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      Database = database;
      TitleKey = titleLocalizationKey;
      SourceItemDataProvider = sourceItemDataProvider;
      TargetItemDataProvider = targetItemDataProvider;
      SourceLocations = sourceLocations;
      TargetLocations = targetLocations;
      SourceVersion = sourceVersion;
      SourceTemplateInfoProvider = sourceTemplateInfoProvider;
      TargetTemplateInfoProvider = targetTemplateInfoProvider;
      ItemOperationsStorage = itemOperationsStorage;
      FileOperationsStorage = fileOperationsStorage;
      PipelineService = pipelineService;
    }
      
    /// <summary>
    /// Convenience constructor that takes the operation storages, pipeline, localization and
    /// logging services from ServiceLocator.
    /// </summary>
    public DatabaseMigrationRunner(
      string key,
      string database,
      string titleLocalizationKey,
      IReadonlyItemDataProvider sourceItemDataProvider,
      IItemDataProvider targetItemDataProvider,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> sourceLocations,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> targetLocations,
      SitecoreVersion sourceVersion,
      ITemplateInfoProvider sourceTemplateInfoProvider,
      ITemplateInfoProvider targetTemplateInfoProvider)
      : this(
        key,
        database,
        titleLocalizationKey,
        sourceItemDataProvider,
        targetItemDataProvider,
        sourceLocations,
        targetLocations,
        sourceVersion,
        sourceTemplateInfoProvider,
        targetTemplateInfoProvider,
        ServiceLocator.ItemOperationsStorage,
        ServiceLocator.FileOperationsStorage,
        ServiceLocator.PipelineService,
        ServiceLocator.LocalizationService,
        ServiceLocator.Logger)
    {
    }

    public override void Run()
    {
      // FileOperationsStorage is passed too, so the item pipeline can reach the file operations
      // store as well as the item operations store.
      var args = new MigrateItemsArgs(
        SourceVersion,
        SourceItemDataProvider,
        TargetItemDataProvider,
        SourceLocations,
        TargetLocations,
        ItemOperationsStorage,
        FileOperationsStorage,
        SourceTemplateInfoProvider,
        TargetTemplateInfoProvider,
        Database,
        StatusWriter);

      PipelineRunners.RunPipeline(PipelineService).Migration.MigrateItems(args);
    }

    protected override ulong GetTotalToProcessCount()
    {
      // Returns the cached queued count rather than querying storage, so it reflects the count
      // taken when InitializeStatus ran.
      return totalToProcessCached;
    }

    protected override ulong GetTotalUnitCount()
    {
      // Counts all item operations stored for this database, in any state.
      return (ulong) ItemOperationsStorage.GetCount(Database);
    }

    protected override void InitializeStatus()
    {
      // Must be set before base.InitializeStatus, because the base reads GetTotalToProcessCount,
      // which returns this cache. For example, with 5 queued out of 20 operations for master, the
      // status gets 5 to process and 20 units in total.
      totalToProcessCached = (ulong) ItemOperationsStorage.GetCount(Database, OperationState.Queued);
      base.InitializeStatus();
    }

    protected override bool IsMigrationFinished(IMigrationRunnerPersistentState runnerState)
    {
      // Ignores the persisted state: finished means nothing was queued when the status was
      // initialized. With 0 queued, Initialize marks the runner skipped.
      return totalToProcessCached == 0;
    }
  }
}
