/*
 * Resolves the XPath strings of configuration nodes that depend on rules. It takes a read-only
 * location to read from, the rule combinations to consider, and a status writer for reporting
 * analysis progress.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
    public interface IRuleSpecificNodeResolver
    {
        IEnumerable<string> ResolveRuleSpecificXPaths(IReadOnlyLocationProvider locationProvider, IEnumerable<ConfigurationRuleCombination> possibleRuleCombinations, IMigrationAnalyzingStatusWriter analyzingStatusWriter);
    }
}
