/*
 * Copies a new or modified file from source to target. The plugin manager sees the operation and
 * the source stream, and the target receives the stream it returns. The operation is then marked
 * processed.
 */
using System.IO;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile
{
  public class HandleCreatedAndUpdatedFile : IPipelineProcessor<MigrateSingleFileArgs>
  {
    private readonly IPluginManager pluginManager;

    public HandleCreatedAndUpdatedFile(IPluginManager pluginManager)
    {
      Assert.ArgumentNotNull(pluginManager, nameof(pluginManager));

      this.pluginManager = pluginManager;
    }

    public void Process(MigrateSingleFileArgs args)
    {
      // The step does nothing when another step already handled the operation, or when its state
      // is neither New nor Modified.
      if (args.IsProcessed || (args.Operation.ModificationState != ModificationState.New && args.Operation.ModificationState != ModificationState.Modified))
      {
        return;
      }

      using (var stream = args.Source.OpenFileRead(args.Operation.Path))
      using (var outputStream = this.pluginManager.OnFileMigrating(args.Operation, stream))
      {
        // The returned stream is rewound so the target receives the whole content from the first
        // byte, whatever position the plugin left it at.
        outputStream.Seek(0, SeekOrigin.Begin);
        args.Target.WriteFile(args.Operation.Path, outputStream);
      }

      args.IsProcessed = true;
    }
  }
}
