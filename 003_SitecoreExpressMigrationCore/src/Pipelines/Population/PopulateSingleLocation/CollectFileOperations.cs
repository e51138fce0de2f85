/*
 * Sorts the file paths of one location into three groups by comparing the source and comparison
 * file lists case-insensitively: source only, comparison only, or both. Each path is then run
 * through the PopulateSingleFile pipeline in parallel. Any file operation that run yields goes to
 * the shared operation collector and is counted on the status tracker.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Helpers;
  using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

  /// <summary>
  /// Compare items in <see cref="PopulateSingleLocationArgs.ComparisonFiles"/>
  /// and <see cref="PopulateSingleLocationArgs.SourceFiles"/> and determine if they exist only in
  /// Comparison location, or only in Source location, or exist in both locations.
  /// </summary>
  public class CollectFileOperations : IPipelineProcessor<PopulateSingleLocationArgs>
  {
    protected readonly IPipelineService PipelineService;

    private readonly ICollectionIntersectionComparer intersectionComparer;

    /// <summary>
    /// Passed to ParallelOptions. The constructor default of -1 means no limit on concurrent file
    /// tasks.
    /// </summary>
    public int MaxDegreeOfParallelism { get; set; }

    public CollectFileOperations()
      : this(ServiceLocator.PipelineService, new UniqueCollectionIntersectionComparer())
    {
    }

    public CollectFileOperations(IPipelineService pipelineService, ICollectionIntersectionComparer intersectionComparer)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(intersectionComparer, nameof(intersectionComparer));

      this.PipelineService = pipelineService;
      this.intersectionComparer = intersectionComparer;
      this.MaxDegreeOfParallelism = -1;
    }

    public virtual void Process(PopulateSingleLocationArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.ComparisonFiles, nameof(args.ComparisonFiles));
      Assert.PipelineArgsMemberIsNotNull(args.SourceFiles, nameof(args.SourceFiles));

      // Source files are the left collection and comparison files the right, so LeftOnly means
      // source only. With OrdinalIgnoreCase, "Web.config" and "web.config" count as one file and
      // land in Intersect.
      var intersection = this.intersectionComparer.CompareCollections(
        args.SourceFiles,
        args.ComparisonFiles,
        StringComparer.OrdinalIgnoreCase);

      var sourceOnly = intersection.LeftOnly;
      var comparisonOnly = intersection.RightOnly;
      var existBoth = intersection.Intersect;

      this.AddFilesToOperationsSet(sourceOnly, comparisonOnly, existBoth, args);
    }

    protected virtual void AddFilesToOperationsSet(
      IEnumerable<string> sourceOnly,
      IEnumerable<string> comparisonOnly,
      IEnumerable<string> existBoth,
      PopulateSingleLocationArgs context)
    {
      // The three Parallel.ForEach calls run one after another, each finishing before the next
      // starts; order within a group is not fixed. CollectFileOperation runs concurrently, so the
      // collector and status tracker must accept calls from several threads.
      var taskOptions = new ParallelOptions { MaxDegreeOfParallelism = this.MaxDegreeOfParallelism };

      // If any file fails, Parallel.ForEach throws an AggregateException holding the wrapped
      // errors.
      Parallel.ForEach(sourceOnly, taskOptions, (filePath) =>
        this.CollectFileOperation(filePath, EntityExistence.SourceOnly, context));

      Parallel.ForEach(comparisonOnly, taskOptions, (filePath) =>
        this.CollectFileOperation(filePath, EntityExistence.ComparisonOnly, context));

      Parallel.ForEach(existBoth, taskOptions, (filePath) =>
        this.CollectFileOperation(filePath, EntityExistence.Both, context));
    }

    /// <summary>
    /// Create <see cref="FileOperation"/> according to specified <see cref="EntityExistence"/>.
    /// </summary>
    protected virtual void CollectFileOperation(string filePath, EntityExistence existence, PopulateSingleLocationArgs context)
    {
      var singleFileArgs = new PopulateSingleFileArgs(
        filePath,
        existence,
        context.ComparisonLocationProvider,
        context.SourceLocationProvider);

      try
      {
        PipelineRunners.RunPipeline(this.PipelineService).Population.PopulateSingleFile(singleFileArgs);
      }
      catch(Exception e)
      {
        // Adds the file path so the caller can tell which file stopped the run.
        throw new InvalidOperationException($"Failed to collect information about file. File path: '{filePath}'.", e);
      }

      // A run that yields no operation is neither collected nor counted as processed.
      if(singleFileArgs.FileOperation == null)
      {
        return;
      }

      context.OperationCollector.Collect(singleFileArgs.FileOperation);
      context.StatusTracker.IncrementProcessedCount();
    }
  }
}
