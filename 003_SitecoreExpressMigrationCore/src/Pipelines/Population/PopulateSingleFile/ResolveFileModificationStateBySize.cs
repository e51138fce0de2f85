/*
 * Marks a file that exists in both locations as Modified when its two sizes differ. Equal sizes
 * leave the state at zero, so another step can still decide it.
 */
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  public class ResolveFileModificationStateBySize : IPipelineProcessor<PopulateSingleFileArgs>
  {
    public virtual void Process([NotNull] PopulateSingleFileArgs args)
    {
      if (args.ModificationState != 0 || args.Existence != EntityExistence.Both)
      {
        return;
      }

      var path = args.FilePath;

      var sourceSize = args.SourceLocationProvider.GetFileSize(path);
      var comparisonSize = args.ComparisonLocationProvider.GetFileSize(path);

      // Example: sizes 100 and 120 give Modified without reading any content; sizes 100 and 100
      // decide nothing here.
      if (sourceSize != comparisonSize)
      {
        args.ModificationState = ModificationState.Modified;
      }
    }
  }
}
