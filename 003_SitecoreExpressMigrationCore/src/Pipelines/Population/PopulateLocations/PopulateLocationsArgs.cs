/*
 * Input to the PopulateLocations pipeline: the source and comparison location containers, plus the
 * file operations storage and population status tracker that every per-location run shares. All
 * four are required and fixed at construction.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateLocations
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.Population;

  public class PopulateLocationsArgs : PipelineArgs
  {
    public PopulateLocationsArgs(
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> sourceLocations,
      ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> comparisonLocations,
      IFileOperationsStorage localStorage,
      IPopulationStatusTracker statusTracker)
    {
      Assert.ArgumentNotNull(sourceLocations, nameof(sourceLocations));
      Assert.ArgumentNotNull(comparisonLocations, nameof(comparisonLocations));
      Assert.ArgumentNotNull(localStorage, nameof(localStorage));
      Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

      SourceLocations = sourceLocations;
      ComparisonLocations = comparisonLocations;
      LocalStorage = localStorage;
      StatusTracker = statusTracker;
    }

    /// <summary>
    /// The comparison side uses keyed providers, while the source container is read-only on both
    /// sides. PopulateLocations pairs the two by key.
    /// </summary>
    public ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> ComparisonLocations { get; }

    public IFileOperationsStorage LocalStorage { get; }

    /// <summary>
    /// Gets <see cref="ILocationContainer{TComparisonLocationProvider,TSourceLocationProvider}"/>
    /// of the instance for which data must be generated.
    /// </summary>
    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> SourceLocations { get; }

    /// <summary>
    /// Passed to every PopulateSingleLocation run, so progress is counted across all locations
    /// together.
    /// </summary>
    public IPopulationStatusTracker StatusTracker { get; }
  }
}
