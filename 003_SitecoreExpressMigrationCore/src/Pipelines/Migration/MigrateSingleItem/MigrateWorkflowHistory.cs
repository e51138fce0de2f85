/*
 * Copies the item's workflow history from the source to the target after an earlier processor has
 * marked it processed and an item record is present. An empty source history leaves the target
 * history untouched.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using Data;

    public class MigrateWorkflowHistory : IPipelineProcessor<MigrateSingleItemArgs>
    {
        public virtual void Process(MigrateSingleItemArgs args)
        {
            if (!args.IsProcessed)
            {
                return;
            }
            
            if (args.Item == null)
            {
                return;
            }

            var sourceWorkflowHistory = args.SourceItemDataProvider.GetItemWorkflowHistory(args.Item.ItemDefinition.ItemId);

            if (sourceWorkflowHistory.Count > 0)
            {

                args.TargetContentProvider.RewriteItemWorkflowHistory(args.Item.ItemDefinition.ItemId, sourceWorkflowHistory);
            }
        }
    }
}
