/*
 * Builds the FileOperation for one file once its modification state has been resolved and stores
 * it on the args, where RunFileOperationThroughPlugins expects to find it. The path is normalized,
 * and the location key is taken from the source provider.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  public class CreateFileOperation : IPipelineProcessor<PopulateSingleFileArgs>
  {
    private readonly IPathHelper pathHelper;

    /// <summary>
    /// Without an injected helper, a new PathHelper is used.
    /// </summary>
    public CreateFileOperation() : this(new PathHelper())
    {
    }

    public CreateFileOperation([NotNull] IPathHelper pathHelper)
    {
      Assert.ArgumentNotNull(pathHelper, "pathHelper");

      this.pathHelper = pathHelper;
    }

    public virtual void Process([NotNull] PopulateSingleFileArgs args)
    {
      // Zero means no resolver step set a state; the assert stops the pipeline rather than storing
      // an unknown state.
      Assert.IsTrue(args.ModificationState != 0, "Modification state is unknown.");

      var fileOperation = new FileOperation
      {
        Path = this.pathHelper.NormalizeFilePath(args.FilePath),
        ModificationState = args.ModificationState,
        LocationKey = args.SourceLocationProvider.Key,
        State = GetOperationState(args.ModificationState)
      };

      args.FileOperation = fileOperation;
    }

    /// <summary>
    /// Example: a New file yields Unprocessed, and a Modified file yields Ignored.
    /// </summary>
    private OperationState GetOperationState(ModificationState modificationState)
    {
      // Only new files start as Unprocessed; modified, deleted and equal files start as Ignored.
      OperationState opState = modificationState == ModificationState.New ? OperationState.Unprocessed : OperationState.Ignored;

      return opState;
    }
  }
}
