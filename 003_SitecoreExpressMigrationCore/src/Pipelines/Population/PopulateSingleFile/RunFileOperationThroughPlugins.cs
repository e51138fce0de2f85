/*
 * Offers the built file operation to the plugin manager; when the result is Exclude, the operation
 * is dropped and the rest of the single-file pipeline is aborted.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  public class RunFileOperationThroughPlugins : IPipelineProcessor<PopulateSingleFileArgs>
  {
    private readonly IPluginManager pluginManager;

    public RunFileOperationThroughPlugins([NotNull] IPluginManager pluginManager)
    {
      Assert.ArgumentNotNull(pluginManager, "pluginManager");

      this.pluginManager = pluginManager;
    }

    public virtual void Process([NotNull] PopulateSingleFileArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      // CreateFileOperation must have run earlier to set FileOperation.
      Assert.PipelineArgsMemberIsNotNull(args.FileOperation, "FileOperation");

      var result = this.pluginManager.OnFilePopulating(args.FileOperation);

      if (result == OperationPopulationResult.Exclude)
      {
        // Nulling the operation before aborting leaves nothing on the args for later readers to
        // keep; any other result leaves the operation in place.
        args.FileOperation = null;
        args.AbortPipeline();
      }
    }
  }
}
