/*
 * Writes the item to the target through RewriteItem and marks it processed, but only for an
 * unhandled operation in the Modified state; the item record must be present.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using Data;
    using Diagnostics;

    public class HandleUpdatedItem : IPipelineProcessor<MigrateSingleItemArgs>
    {
        public virtual void Process(MigrateSingleItemArgs args)
        {
            if (!args.IsProcessed && args.Operation.ModificationState == ModificationState.Modified)
            {
                Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));
                args.TargetContentProvider.RewriteItem(args.Item);
                args.IsProcessed = true;
            }
        }
    }
}
