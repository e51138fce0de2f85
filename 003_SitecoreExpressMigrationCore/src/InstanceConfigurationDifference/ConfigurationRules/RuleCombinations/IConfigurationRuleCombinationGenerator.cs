/*
 * Produces the configuration rule combinations to evaluate, as a sequence of
 * ConfigurationRuleCombination.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
    public interface IConfigurationRuleCombinationGenerator
    {
        IEnumerable<ConfigurationRuleCombination> GenerateCombinations();
    }
}
