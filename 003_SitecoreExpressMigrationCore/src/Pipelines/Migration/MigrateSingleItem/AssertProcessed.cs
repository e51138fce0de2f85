/*
 * Throws InvalidOperationException, naming the operation's database and item ID, when no earlier
 * processor in the single-item migration has marked the arguments as processed.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using System;

    public class AssertProcessed : IPipelineProcessor<MigrateSingleItemArgs>
    {
        public virtual void Process(MigrateSingleItemArgs args)
        {
            if (!args.IsProcessed)
            {
                throw new InvalidOperationException(
                    $"Operation should be processed. Database:{args.Operation.Database}; ItemId:{args.Operation.ItemId};");
            }
        }
    }
}
