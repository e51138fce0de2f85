/*
 * Builds a node discoverer for one configuration location. It asks the combination generator for
 * rule combinations and hands them, with the location and status writer, to the node resolver,
 * which returns XPath strings. Those XPaths and the shared comment injector go into a new
 * RuleSpecificNodeDiscoverer. The status writer is told analysis started before resolution and
 * finished afterwards, so each build is wrapped in a started/finished pair.
 */
using System.Collections.Generic;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
    /// <summary>
    /// All three collaborators are checked for null once at construction and kept for every later
    /// Build call.
    /// </summary>
    public class RuleSpecificNodeDiscovererBuilder : IRuleSpecificNodeDiscovererBuilder
    {
        private readonly IConfigurationRuleCombinationGenerator combinationGenerator;

        private readonly IRuleSpecificNodeResolver ruleSpecificNodeResolver;

        private readonly IXmlCommentInjector xmlCommentInjector;

        public RuleSpecificNodeDiscovererBuilder(IRuleSpecificNodeResolver ruleSpecificNodeResolver, IConfigurationRuleCombinationGenerator combinationGenerator, IXmlCommentInjector xmlCommentInjector)
        {
            Assert.ArgumentNotNull(ruleSpecificNodeResolver, nameof(ruleSpecificNodeResolver));
            Assert.ArgumentNotNull(combinationGenerator, nameof(combinationGenerator));
            Assert.ArgumentNotNull(xmlCommentInjector, nameof(xmlCommentInjector));
            this.ruleSpecificNodeResolver = ruleSpecificNodeResolver;
            this.combinationGenerator = combinationGenerator;
            this.xmlCommentInjector = xmlCommentInjector;
        }

        /// <summary>
        /// The argument checks sit outside the try block, so a null argument throws before any
        /// started or finished signal is written to the status writer.
        /// </summary>
        public IRuleSpecificNodeDiscoverer Build(IReadOnlyLocationProvider location, IMigrationAnalyzingStatusWriter analyzingStatusWriter)
        {
            Assert.ArgumentNotNull(location, nameof(location));
            Assert.ArgumentNotNull(analyzingStatusWriter, nameof(analyzingStatusWriter));
            try
            {
                analyzingStatusWriter.SetAnalyzingStarted();
                var combinations = this.combinationGenerator.GenerateCombinations();
                // The location, the combinations and the status writer all go to the resolver,
                // which may report progress through the writer while the analysis is marked as
                // started.
                IEnumerable<string> xpaths = this.ruleSpecificNodeResolver.ResolveRuleSpecificXPaths(location, combinations, analyzingStatusWriter);
                var analyzer = new RuleSpecificNodeDiscoverer(xpaths, this.xmlCommentInjector);
                return analyzer;
            }
            finally
            {
                // Runs both on success and when combination generation or XPath resolution throws,
                // so an exception does not leave the status in the started state.
                analyzingStatusWriter.SetAnalyzingFinished();
            }
        }
    }
}
