/*
 * Holds the inputs of item population: the source and comparison item info providers, the item
 * operation storage and a status tracker, all required by the constructor. SourceIds,
 * ComparisonIds and OperationCollector are settable and start null; CollectItemOperations asserts
 * all three before it compares and collects.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class PopulateItemsArgs : PipelineArgs
  {
    /// <summary>
    /// Compared against SourceIds; IDs found only here are passed on as ComparisonOnly.
    /// </summary>
    public IEnumerable<ID> ComparisonIds { get; set; }

    public IItemInfoProvider ComparisonInfo { get; }

    public IItemOperationsStorage ItemOperationsStorage { get; }

    /// <summary>
    /// Receives every item operation produced by the population pipeline, possibly from several
    /// threads at once.
    /// </summary>
    public IEntityCollector<ItemOperation> OperationCollector { get; set; }

    /// <summary>
    /// IDs found only here are passed on as SourceOnly, and IDs also present in ComparisonIds as
    /// Both.
    /// </summary>
    public IEnumerable<ID> SourceIds { get; set; }

    public IItemInfoProvider SourceInfo { get; }

    public IPopulationStatusTracker StatusTracker { get; }

    public PopulateItemsArgs(
      IItemInfoProvider sourceInfo,
      IItemInfoProvider comparisonInfo,
      IItemOperationsStorage itemOperationsStorage,
      IPopulationStatusTracker statusTracker)
    {
      Assert.ArgumentNotNull(sourceInfo, nameof(sourceInfo));
      Assert.ArgumentNotNull(comparisonInfo, nameof(comparisonInfo));
      Assert.ArgumentNotNull(itemOperationsStorage, nameof(itemOperationsStorage));
      Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

      SourceInfo = sourceInfo;
      ComparisonInfo = comparisonInfo;
      ItemOperationsStorage = itemOperationsStorage;
      StatusTracker = statusTracker;
    }
  }
}
