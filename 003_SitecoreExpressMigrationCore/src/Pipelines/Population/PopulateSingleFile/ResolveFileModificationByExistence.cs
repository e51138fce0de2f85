using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  /// <summary>
  /// Resolves files present on one side only; files on both sides are left for the size and hash
  /// steps.
  /// </summary>
  public class ResolveFileModificationByExistence : IPipelineProcessor<PopulateSingleFileArgs>
  {
    public virtual void Process(PopulateSingleFileArgs args)
    {
      if (args.ModificationState != 0)
      {
        return;
      }

      switch (args.Existence)
      {
        // File is new if it doesn't exist in comparison location.
        case EntityExistence.SourceOnly:
          args.ModificationState = ModificationState.New;
          return;

        // File is deleted if it doesn't exist in source file system.
        case EntityExistence.ComparisonOnly:
          args.ModificationState = ModificationState.Deleted;
          return;
      }
    }
  }
}
