/*
 * Builds item operations by splitting the source and comparison item IDs into three groups: IDs
 * found only in the source, only in the comparison, or in both. It then runs the single-item
 * population pipeline for each ID in parallel. Each resulting operation goes to the shared
 * operation collector and increments the status tracker, while IDs that yield no operation are
 * skipped. Unlike the migration steps, a failure for any ID is wrapped and rethrown, which ends
 * the run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class CollectItemOperations : IPipelineProcessor<PopulateItemsArgs>
  {
    private readonly ICollectionIntersectionComparer intersectionComparer;
    private readonly IPipelineService pipelineService;

    /// <summary>
    /// The default of -1 leaves parallelism unbounded within each of the three loops.
    /// </summary>
    public int MaxDegreeOfParallelism { get; set; }

    /// <summary>
    /// The parameterless constructor uses the service-located pipeline service and a new
    /// UniqueCollectionIntersectionComparer.
    /// </summary>
    public CollectItemOperations()
      : this(ServiceLocator.PipelineService, new UniqueCollectionIntersectionComparer())
    {
    }

    public CollectItemOperations(IPipelineService pipelineService, ICollectionIntersectionComparer intersectionComparer)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(intersectionComparer, nameof(intersectionComparer));

      this.pipelineService = pipelineService;
      this.intersectionComparer = intersectionComparer;

      MaxDegreeOfParallelism = -1;
    }

    public virtual void Process(PopulateItemsArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.ComparisonIds, nameof(args.ComparisonIds));
      Assert.PipelineArgsMemberIsNotNull(args.SourceIds, nameof(args.SourceIds));
      Assert.PipelineArgsMemberIsNotNull(args.OperationCollector, nameof(args.OperationCollector));

      // The three groups returned by the comparer decide the existence flag that is passed with
      // each ID.
      var intersection = intersectionComparer.CompareCollections(args.SourceIds, args.ComparisonIds);

      IEnumerable<ID> presentSourceOnly = intersection.LeftOnly;
      IEnumerable<ID> presentComparisonOnly = intersection.RightOnly;
      IEnumerable<ID> presentInBoth = intersection.Intersect;

      AddItemsToSet(presentSourceOnly, presentComparisonOnly, presentInBoth, args);
    }

    private void AddItemsToSet(
      IEnumerable<ID> presentSourceOnly,
      IEnumerable<ID> presentComparisonOnly,
      IEnumerable<ID> presentInBoth,
      PopulateItemsArgs context)
    {
      var parallelOptions = new ParallelOptions
      {
        MaxDegreeOfParallelism = MaxDegreeOfParallelism
      };

      // The loops run one after another, so each group finishes before the next starts. A throw in
      // one loop propagates out of this method, and the later groups are not processed.
      Parallel.ForEach(presentSourceOnly, parallelOptions, itemId => CollectItemOperation(itemId, EntityExistence.SourceOnly, context));
      Parallel.ForEach(presentComparisonOnly, parallelOptions, itemId => CollectItemOperation(itemId, EntityExistence.ComparisonOnly, context));
      Parallel.ForEach(presentInBoth, parallelOptions, itemId => CollectItemOperation(itemId, EntityExistence.Both, context));
    }

    private void CollectItemOperation(ID itemId, EntityExistence existence, PopulateItemsArgs context)
    {
      var args = new PopulateSingleItemArgs(itemId, existence, context.SourceInfo, context.ComparisonInfo);

      try
      {
        pipelineService.RunPipeline().Population.PopulateSingleItem(args);
      }
      catch (Exception ex)
      {
        // The failure is wrapped with the item ID; Parallel.ForEach then passes it to the caller
        // inside an AggregateException.
        throw new InvalidOperationException($"Failed to collect information about item. Item ID: '{itemId}'.", ex);
      }

      // A null operation means this item needs no work, so neither the collector nor the processed
      // count changes.
      if (args.ItemOperation == null)
      {
        return;
      }

      context.OperationCollector.Collect(args.ItemOperation);
      context.StatusTracker.IncrementProcessedCount();
    }
  }
}
