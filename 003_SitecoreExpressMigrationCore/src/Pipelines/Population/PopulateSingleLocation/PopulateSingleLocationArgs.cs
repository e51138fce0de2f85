/*
 * Carries one location through the population pipeline. It holds the comparison and source
 * location providers, the file path lists taken from each, the file operations storage and the
 * collector that feeds it, and a status tracker. Both path lists and the collector start as null
 * and are filled by the fetch and initialize steps.
 */
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Population;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation
{
  public class PopulateSingleLocationArgs : PipelineArgs
  {
    /// <summary>
    /// Null until FetchFiles lists the provider's paths; presetting the list skips that call.
    /// </summary>
    public IEnumerable<string> ComparisonFiles { get; set; }
    public IKeyLocationProvider ComparisonLocationProvider { get; }
    public IFileOperationsStorage LocalStorage { get; }
    /// <summary>
    /// Created by InitializeFileOperationCollector with LocalStorage.Insert as its target, and
    /// flushed by FlushFileOperations.
    /// </summary>
    public IEntityCollector<FileOperation> OperationCollector { get; set; }
    /// <summary>
    /// Null until FetchFiles lists the provider's paths; presetting the list skips that call.
    /// </summary>
    public IEnumerable<string> SourceFiles { get; set; }
    public IReadOnlyLocationProvider SourceLocationProvider { get; }
    public IPopulationStatusTracker StatusTracker { get; }

    public PopulateSingleLocationArgs([NotNull] IKeyLocationProvider comparisonLocationProvider, [NotNull] IReadOnlyLocationProvider sourceLocationProvider, [NotNull] IFileOperationsStorage localStorage, [NotNull] IPopulationStatusTracker statusTracker)
    {
      Assert.ArgumentNotNull(comparisonLocationProvider, "comparisonLocationProvider");
      Assert.ArgumentNotNull(sourceLocationProvider, "sourceLocationProvider");
      Assert.ArgumentNotNull(localStorage, "localStorage");
      Assert.ArgumentNotNull(statusTracker, "statusTracker");

      // Mismatched keys fail at construction, before any files are listed, since file operations
      // record only the source key.
      if (comparisonLocationProvider.Key != sourceLocationProvider.Key)
      {
        throw new System.InvalidOperationException(string.Format("Location providers keys should be the same. Comparison:{0}; Source:{1}", comparisonLocationProvider.Key, sourceLocationProvider.Key));
      }

      this.ComparisonLocationProvider = comparisonLocationProvider;
      this.SourceLocationProvider = sourceLocationProvider;
      this.LocalStorage = localStorage;
      this.StatusTracker = statusTracker;
    }
  }
}
