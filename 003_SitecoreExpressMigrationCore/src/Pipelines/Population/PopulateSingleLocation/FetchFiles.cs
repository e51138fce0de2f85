/*
 * Lists the file paths of the comparison and source locations, leaving any list already present on
 * the args in place.
 */
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation
{
  public class FetchFiles : IPipelineProcessor<PopulateSingleLocationArgs>
  {
    public virtual void Process([NotNull] PopulateSingleLocationArgs args)
    {
      if (args.ComparisonFiles == null)
      {
        args.ComparisonFiles = args.ComparisonLocationProvider.GetFilePaths();
      }

      if (args.SourceFiles == null)
      {
        args.SourceFiles = args.SourceLocationProvider.GetFilePaths();
      }
    }
  }
}
