/*
 * Lets the args' rule-specific node discoverer work over the file's XML document. Files already
 * marked processed are skipped, so this step must run before the write step.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile
{
    public class DiscoverConfigurationRuleSpecificElements : IPipelineProcessor<MigrateSingleConfigurationFileArgs>
    {
        public void Process(MigrateSingleConfigurationFileArgs args)
        {
            if (args.IsProcessed)
                return;

            args.RuleSpecificNodeDiscoverer.HighlightRuleSpecificNodes(args.ConfigurationContent);
        }
    }
}
