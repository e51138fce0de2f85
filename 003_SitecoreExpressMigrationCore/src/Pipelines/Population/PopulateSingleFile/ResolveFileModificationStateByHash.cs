/*
 * Settles an unresolved file that exists in both locations by comparing the two file hashes
 * case-insensitively: equal hashes give Equal, anything else gives Modified.
 */
using System;
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  public class ResolveFileModificationStateByHash : IPipelineProcessor<PopulateSingleFileArgs>
  {
    public virtual void Process([NotNull] PopulateSingleFileArgs args)
    {
      // Skips the file when another step already set its state or when the file is missing from
      // either side.
      if (args.ModificationState != 0 || args.Existence != EntityExistence.Both)
      {
        return;
      }

      var path = args.FilePath;

      var comparisonHash = args.ComparisonLocationProvider.GetFileHash(path);
      var sourceHash = args.SourceLocationProvider.GetFileHash(path);

      args.ModificationState = comparisonHash.Equals(sourceHash, StringComparison.OrdinalIgnoreCase) ? ModificationState.Equal : ModificationState.Modified;
    }
  }
}
