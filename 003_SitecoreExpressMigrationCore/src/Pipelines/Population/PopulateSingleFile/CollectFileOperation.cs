/*
 * Pipeline step that records a file change as a FileOperation in the args' operation collector. It
 * requires a resolved modification state. The path is normalized through the path helper, and the
 * location key comes from the source location provider. New files start as Queued and every other
 * state starts as Unprocessed.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  [PipelineProcessor]
  public class CollectFileOperation : IPipelineProcessor<PopulateSingleFileArgs>
  {
    /// <summary>
    /// Uses a fresh PathHelper; the other constructor lets callers supply one.
    /// </summary>
    public CollectFileOperation() : this(new PathHelper())
    {
    }

    public CollectFileOperation([NotNull] IPathHelper pathHelper)
    {
      Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

      PathHelper = pathHelper;
    }

    public virtual void Process([NotNull] PopulateSingleFileArgs args)
    {
      Assert.IsTrue(args.ModificationState != Data.ModificationState.Unknown, "Modification state is unknown.");

      var fileOperation = new FileOperation
      {
        Path = PathHelper.NormalizeFilePath(args.FilePath),
        ModificationState = args.ModificationState,
        LocationKey = args.SourceLocationProvider.Key,
        State = GetOperationState(args.ModificationState)
      };

      args.OperationCollector.Collect(fileOperation);
    }

    protected virtual OperationState GetOperationState(Data.ModificationState modificationState)
    {
      // Only New maps to Queued. Unknown cannot reach here because Process asserts against it
      // first.
      return modificationState == Data.ModificationState.New
        ? OperationState.Queued
        : OperationState.Unprocessed;
    }

    [NotNull]
    protected readonly IPathHelper PathHelper;
  }
}
