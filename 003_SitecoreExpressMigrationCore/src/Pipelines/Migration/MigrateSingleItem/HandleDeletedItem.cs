/*
 * For an unhandled operation in the Deleted state, deletes the item by its operation ID on the
 * target and marks it processed; no item record is needed.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using Data;

    public class HandleDeletedItem : IPipelineProcessor<MigrateSingleItemArgs>
    {
        public virtual void Process(MigrateSingleItemArgs args)
        {
            if (!args.IsProcessed && args.Operation.ModificationState == ModificationState.Deleted)
            {
                var itemId = new ID(args.Operation.ItemId);
                args.TargetContentProvider.DeleteItem(itemId);
                args.IsProcessed = true;
            }
        }
    }
}
