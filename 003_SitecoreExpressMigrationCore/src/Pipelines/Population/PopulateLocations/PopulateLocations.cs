/*
 * Populates every location of the source instance. For each source provider, it looks up the
 * comparison provider with the same key. Both are handed, with the shared local storage and status
 * tracker, to their own PopulateSingleLocation pipeline run. Locations are processed one after
 * another.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateLocations
{
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

  public class PopulateLocations : IPipelineProcessor<PopulateLocationsArgs>
  {
    private readonly IPipelineService pipelineService;

    /// <summary>
    /// The parameterless form takes the pipeline service from ServiceLocator.
    /// </summary>
    public PopulateLocations()
     : this(ServiceLocator.PipelineService)
    {
    }

    public PopulateLocations(IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.pipelineService = pipelineService;
    }

    public virtual void Process(PopulateLocationsArgs args)
    {
      foreach(var sourceLocation in args.SourceLocations.Providers)
      {
        // Pairing is by provider key, so each source location is compared only with the comparison
        // location registered under the same key.
        var comparisonLocation = args.ComparisonLocations.GetLocation(sourceLocation.Key);
        this.ProcessLocation(args, comparisonLocation, sourceLocation);
      }
    }

    private void ProcessLocation(PopulateLocationsArgs context, IKeyLocationProvider comparisonLocation, IReadOnlyLocationProvider sourceLocation)
    {
      var singleLocationArgs = new PopulateSingleLocationArgs(
        comparisonLocation,
        sourceLocation,
        context.LocalStorage,
        context.StatusTracker);

      PipelineRunners.RunPipeline(this.pipelineService).Population.PopulateSingleLocation(singleLocationArgs);
    }
  }
}
