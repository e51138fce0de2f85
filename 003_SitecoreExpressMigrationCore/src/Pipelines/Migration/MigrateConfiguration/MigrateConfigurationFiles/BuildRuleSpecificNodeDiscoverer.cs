/*
 * Fills in the args' rule-specific node discoverer by calling the injected builder with the target
 * location and status writer. A discoverer that is already set is left as it is. Later processors
 * assert that the discoverer is present and rely on this step having run first.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
    public class BuildRuleSpecificNodeDiscoverer : IPipelineProcessor<MigrateConfigurationFilesArgs>
    {
        private readonly IRuleSpecificNodeDiscovererBuilder ruleSpecificNodeDiscovererBuilder;

        public BuildRuleSpecificNodeDiscoverer(IRuleSpecificNodeDiscovererBuilder ruleSpecificNodeDiscovererBuilder)
        {
            Assert.ArgumentNotNull(ruleSpecificNodeDiscovererBuilder, nameof(ruleSpecificNodeDiscovererBuilder));
            this.ruleSpecificNodeDiscovererBuilder = ruleSpecificNodeDiscovererBuilder;
        }

        public void Process(MigrateConfigurationFilesArgs args)
        {
            if (args.RuleSpecificNodeDiscoverer == null)
                args.RuleSpecificNodeDiscoverer = this.ruleSpecificNodeDiscovererBuilder.Build(args.TargetLocation, args.StatusWriter);
        }
    }
}
