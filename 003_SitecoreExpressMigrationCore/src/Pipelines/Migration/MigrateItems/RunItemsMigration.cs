/*
 * Migrates each resolved item operation in parallel by running the single-item pipeline with its
 * own arguments built from the shared ones. Successful items get a Done/Migrated update in the
 * shared collector, failures are logged and recorded as Failed, and every outcome is counted in
 * the status writer. The collector is flushed after the loop even when the loop throws.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems
{
  public class RunItemsMigration : IPipelineProcessor<MigrateItemsArgs>
  {
    private readonly ILogger logger;
    private readonly IPipelineService pipelineService;

    /// <summary>
    /// Passed to ParallelOptions; the default of -1 leaves the number of concurrent operations
    /// unbounded.
    /// </summary>
    public int MaxDegreeOfParallelism { get; set; }

    /// <summary>
    /// The parameterless constructor takes the pipeline service and logger from ServiceLocator.
    /// </summary>
    public RunItemsMigration()
      : this(ServiceLocator.PipelineService, ServiceLocator.Logger)
    {
    }

    public RunItemsMigration(IPipelineService pipelineService, ILogger logger)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.pipelineService = pipelineService;
      this.logger = logger;

      MaxDegreeOfParallelism = -1;
    }

    public void Process(MigrateItemsArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.Operations, nameof(args.Operations));
      Assert.PipelineArgsMemberIsNotNull(args.UpdateOperationCollector, nameof(args.UpdateOperationCollector));

      var parallelOptions = new ParallelOptions
      {
        MaxDegreeOfParallelism = MaxDegreeOfParallelism
      };

      try
      {
        Parallel.ForEach(args.Operations, parallelOptions, operation => this.ProcessOperation(operation, args, args.UpdateOperationCollector));
      }
      finally
      {
        // Flushing in finally lets updates still held by the collector reach storage even when
        // Parallel.ForEach throws.
        args.UpdateOperationCollector.Flush();
      }
    }

    private void ProcessOperation(
      ItemOperation operation,
      MigrateItemsArgs args,
      IEntityCollector<OperationStateAndResultUpdate> operationCollector)
    {
      try
      {
        // Each parallel iteration gets its own args object for the single-item pipeline, while the
        // providers and storages inside it are shared across threads.
        var migrateSingleItemArgs = new MigrateSingleItemArgs(
          args.SourceVersion,
          args.SourceItemDataProvider,
          args.TargetContentProvider,
          args.SourceLocations,
          args.TargetLocations,
          args.LocalStorage,
          args.FileLocalStorage,
          operation,
          args.SourceTemplateInfoProvider,
          args.TargetTemplateInfoProvider,
          args.MigrateRelatedFiles);
        
        this.pipelineService.RunPipeline().Migration.MigrateSingleItem(migrateSingleItemArgs);

        // Only a processed item gets a Done/Migrated update; an unprocessed one collects nothing,
        // so its stored state stays as it was.
        if (migrateSingleItemArgs.IsProcessed)
        {
          operation.State = OperationState.Done;
          operation.Result = OperationResult.Migrated;

          operationCollector.Collect(OperationStateAndResultUpdate.FromOperation(operation));
        }

        // This counts the item as processed whether or not the pipeline marked it processed,
        // whereas RunFilesMigration counts only processed operations.
        args.Status.IncreaseProcessedUnitCount(1u);
      }
      catch (Exception ex)
      {
        // Any exception marks this item Failed, collects that update and counts the failure with
        // the exception. It is not rethrown, so the other items go on.
        this.logger.Error($"Error during item migration. Database:{operation.Database}; ItemId:{operation.ItemId}.", ex);
        operation.State = OperationState.Failed;
        operation.Result = OperationResult.Failed;

        operationCollector.Collect(OperationStateAndResultUpdate.FromOperation(operation));
        args.Status.IncreaseFailedUnitCount(1u, ex);
      }
    }
  }
}
