/*
 * Migrates each resolved file operation in parallel by running the single-file pipeline for it.
 * For each operation it looks up source and target locations by the location key, then records the
 * outcome through the shared update collector and the status writer. A failure in one operation is
 * logged and recorded as failed without stopping the others. The collector is flushed after the
 * loop even when the loop throws.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateFiles
{
  public class RunFilesMigration : IPipelineProcessor<MigrateFilesArgs>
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
    public RunFilesMigration()
      : this(ServiceLocator.PipelineService, ServiceLocator.Logger)
    {
    }

    public RunFilesMigration(IPipelineService pipelineService, ILogger logger)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.pipelineService = pipelineService;
      this.logger = logger;

      MaxDegreeOfParallelism = -1;
    }

    public void Process(MigrateFilesArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.Operations, nameof(args.Operations));
      Assert.PipelineArgsMemberIsNotNull(args.UpdateOperationCollector, nameof(args.UpdateOperationCollector));

      var parallelOptions = new ParallelOptions
      {
        MaxDegreeOfParallelism = MaxDegreeOfParallelism
      };

      try
      {
        // Every iteration shares one args object and one collector, so both are used from several
        // threads at once.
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
      FileOperation operation,
      MigrateFilesArgs args,
      IEntityCollector<OperationStateAndResultUpdate> operationCollector)
    {
      try
      {
        // Both lookups use the same location key, so the file is read from and written to matching
        // locations.
        var source = args.Source.GetLocation(operation.LocationKey);
        var target = args.Target.GetLocation(operation.LocationKey);

        var migrateSingleFileArgs = new MigrateSingleFileArgs(source, target, operation);
        this.pipelineService.RunPipeline().Migration.MigrateSingleFile(migrateSingleFileArgs);

        // If no step marks the args processed and nothing throws, no update is collected and
        // nothing is counted, so the stored state of the operation stays as it was.
        if (migrateSingleFileArgs.IsProcessed)
        {
          operation.State = OperationState.Done;
          operation.Result = OperationResult.Migrated;

          operationCollector.Collect(OperationStateAndResultUpdate.FromOperation(operation));
          args.Status.IncreaseProcessedUnitCount(1u);
        }
      }
      catch (Exception ex)
      {
        // Any exception, including a failed location lookup, marks this operation Failed, collects
        // that update and counts the failure with the exception. It is not rethrown, so the other
        // operations go on.
        this.logger.Error($"Error during file migration. LocationKey:{operation.LocationKey}; Path:{operation.Path}.", ex);
        operation.State = OperationState.Failed;
        operation.Result = OperationResult.Failed;

        operationCollector.Collect(OperationStateAndResultUpdate.FromOperation(operation));
        args.Status.IncreaseFailedUnitCount(1u, ex);
      }
    }
  }
}
