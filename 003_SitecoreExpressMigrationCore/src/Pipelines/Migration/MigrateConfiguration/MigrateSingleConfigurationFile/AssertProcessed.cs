/*
 * Asserts that an earlier processor marked the file as processed, so a file the single-file
 * pipeline never wrote raises an error.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile
{
    public class AssertProcessed : IPipelineProcessor<MigrateSingleConfigurationFileArgs>
    {
        public virtual void Process(MigrateSingleConfigurationFileArgs args)
        {
            Assert.IsTrue(args.IsProcessed, "Operation should be processed.");
        }
    }
}
