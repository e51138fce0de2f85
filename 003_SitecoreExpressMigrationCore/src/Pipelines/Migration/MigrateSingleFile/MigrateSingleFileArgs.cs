/*
 * Carries one file operation and its source and target location providers through the single-file
 * pipeline. IsProcessed records whether any step has handled the operation.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile
{
  public class MigrateSingleFileArgs : PipelineArgs
  {
    /// <summary>
    /// Starts false; handler steps set it, AssertProcessed checks it, and RunFilesMigration reads
    /// it after the pipeline.
    /// </summary>
    public bool IsProcessed { get; set; }

    public FileOperation Operation { get; set; }

    public IReadOnlyLocationProvider Source { get; private set; }

    public ILocationProvider Target { get; private set; }

    public MigrateSingleFileArgs(IReadOnlyLocationProvider source, ILocationProvider target, FileOperation operation)
    {
      Assert.ArgumentNotNull(target, nameof(target));
      Assert.ArgumentNotNull(source, nameof(source));
      Assert.ArgumentNotNull(operation, nameof(operation));

      Source = source;
      Target = target;
      Operation = operation;
    }
  }
}
