/*
 * Deletes the target file of an operation in the Deleted state and marks it processed; operations
 * that are already processed, and all other states, pass through untouched.
 */
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile
{
  public class HandleDeletedFile : IPipelineProcessor<MigrateSingleFileArgs>
  {
    public void Process(MigrateSingleFileArgs args)
    {
      if (args.IsProcessed || args.Operation.ModificationState != ModificationState.Deleted)
      {
        return;
      }

      args.Target.DeleteFile(args.Operation.Path);
      args.IsProcessed = true;
    }
  }
}
