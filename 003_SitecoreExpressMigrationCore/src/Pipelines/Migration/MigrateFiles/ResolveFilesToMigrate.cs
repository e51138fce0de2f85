/*
 * Fills Operations with the queued file operations, read lazily from local storage in shared
 * concurrency mode, but keeps any sequence that was set beforehand.
 */
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateFiles
{
  public class ResolveFilesToMigrate : IPipelineProcessor<MigrateFilesArgs>
  {
    public void Process(MigrateFilesArgs args)
    {
      if (args.Operations != null)
      {
        return;
      }

      args.Operations = args.LocalStorage.GetOperationsLazy(OperationState.Queued, QueryConcurrencyMode.Shared);
    }
  }
}
