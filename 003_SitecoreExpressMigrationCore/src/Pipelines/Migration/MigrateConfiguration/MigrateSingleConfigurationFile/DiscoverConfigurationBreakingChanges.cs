/*
 * Hands the file's XML document and the source and target versions to the injected breaking-change
 * discoverer. Files already marked processed are skipped. For its work to reach the written file,
 * this step must come before the processor that saves the document and sets that flag.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile
{
    public class DiscoverConfigurationBreakingChanges : IPipelineProcessor<MigrateSingleConfigurationFileArgs>
    {
        private readonly IConfigurationBreakingChangeDiscoverer configurationBreakingChangeDiscoverer;

        public DiscoverConfigurationBreakingChanges(IConfigurationBreakingChangeDiscoverer configurationBreakingChangeDiscoverer)
        {
            Assert.ArgumentNotNull(configurationBreakingChangeDiscoverer, nameof(configurationBreakingChangeDiscoverer));

            this.configurationBreakingChangeDiscoverer = configurationBreakingChangeDiscoverer;
        }

        public void Process(MigrateSingleConfigurationFileArgs args)
        {
            // Once the file has been written, changing the document would have no effect on the
            // output.
            if (args.IsProcessed)
                return;

            this.configurationBreakingChangeDiscoverer.HighlightBreakingChanges(args.ConfigurationContent, args.SourceVersion, args.TargetVersion);
        }
    }
}
