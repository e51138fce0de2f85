/*
 * Runs the file-system step of a migration, which copies files through the MigrateFiles pipeline.
 * Progress is measured from the file-operations storage: the total unit count is every stored file
 * operation, and the amount left is only those still in the Queued state. Run checks the queue
 * first and marks the runner skipped when nothing is queued, so an empty queue never starts the
 * pipeline. The finished decision is made in Run instead of during initialization, which is why
 * IsMigrationFinished is overridden to ignore the persisted status.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateFiles;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Files
{
  public class FileSystemMigrationRunner : MigrationRunnerBase
  {
    protected override string AlreadyFinishedMessageKey => "MigrationRunner_FileSystem_AlreadyFinishedMessage";
    protected override string TitleKey => "MigrationRunner_FileSystem_Title";
    private IFileOperationsStorage LocalStorage { get; }
    private MigrationContext MigrationContext { get; }
    private IPipelineService PipelineService { get; }

    public FileSystemMigrationRunner(
      string key,
      MigrationContext migrationContext,
      IFileOperationsStorage localStorage,
      IPipelineService pipelineService,
      ILocalizationService localizationService,
      ILogger logger) : base(key, localizationService, logger)
    {
      Assert.ArgumentNotNull(localStorage, nameof(localStorage));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      MigrationContext = migrationContext;
      LocalStorage = localStorage;
      PipelineService = pipelineService;
    }

    /// <summary>
    /// Convenience constructor that takes the storage, pipeline, localization and logging services
    /// from ServiceLocator, as the factory uses it.
    /// </summary>
    public FileSystemMigrationRunner(string key, MigrationContext migrationContext)
      : this(
        key,
        migrationContext,
        ServiceLocator.FileOperationsStorage,
        ServiceLocator.PipelineService,
        ServiceLocator.LocalizationService,
        ServiceLocator.Logger)
    {
    }

    public override void Run()
    {
      // The queued count is read again here instead of reusing the value set during
      // initialization, so the status shows what is queued when the run starts.
      var queuedTotal = GetQueuedTotalCount();
      
      StatusWriter.SetTotalToProcessUnitCount(queuedTotal);
      // With nothing queued, for example 0 of 120 stored operations, the runner reports the
      // already-finished message and skips the pipeline.
      if (queuedTotal == 0)
      {
        SetAlreadyFinishedSkippedStatus();
        return;
      }
      
      var source = MigrationContext.Source.Locations;
      var target = MigrationContext.Target.Locations;
      // The pipeline gets both location containers, the operations storage and the status writer,
      // so it can report progress against the total set above.
      var args = new MigrateFilesArgs(source, target, LocalStorage, StatusWriter);
      
      PipelineRunners.RunPipeline(PipelineService).Migration.MigrateFiles(args);
    }

    protected override ulong GetTotalToProcessCount()
    {
      // The count to process is the number of Queued operations, for example 15 of 120 stored,
      // giving a total to process of 15.
      return GetQueuedTotalCount();
    }

    protected override ulong GetTotalUnitCount()
    {
      // Counts every stored file operation, whatever its state.
      return (ulong) LocalStorage.GetCount();
    }
    
    protected override bool IsMigrationFinished(IMigrationRunnerPersistentState persistentState)
    {
      // Always false, so a persisted Finished status never skips this runner; Run decides from the
      // queue instead.
      return false;
    }

    private ulong GetQueuedTotalCount()
    {
      return (ulong) LocalStorage.GetCount(OperationState.Queued);
    }
  }
}
