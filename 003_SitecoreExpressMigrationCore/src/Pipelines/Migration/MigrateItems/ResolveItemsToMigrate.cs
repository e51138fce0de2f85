/*
 * Fills Operations with the queued item operations of args.Database, read lazily in shared
 * concurrency mode, but keeps any sequence that was set beforehand.
 */
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems
{
  public class ResolveItemsToMigrate : IPipelineProcessor<MigrateItemsArgs>
  {
    public void Process(MigrateItemsArgs args)
    {
      if (args.Operations != null)
      {
        return;
      }

      args.Operations = args.LocalStorage.GetOperationsLazy(args.Database, OperationState.Queued, QueryConcurrencyMode.Shared);
    }
  }
}
