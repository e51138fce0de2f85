using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  /// <summary>
  /// Resolves item record from operation info if it is not overriden (=resolved) yet.
  /// </summary>
  public class ResolveItemRecord : IPipelineProcessor<MigrateSingleItemArgs>
  {
    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public virtual void Process(MigrateSingleItemArgs args)
    {
      // A processor that ran earlier may already have set Item or marked the args processed; in
      // either case the source provider is not queried and that earlier result is kept.
      if (!args.IsProcessed && args.Item == null)
      {
        // The operation stores the item id in raw form, and it is wrapped in ID only for the
        // provider lookup. A null result from the provider is stored as it is.
        ID id = new ID(args.Operation.ItemId);
        args.Item = args.SourceItemDataProvider.GetItemRecord(id);
      }
    }
  }
}
