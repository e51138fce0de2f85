/*
 * Generates the candidate ConfigurationRuleValue entries for the single rule named by RuleName.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
    public interface IConfigurationRuleValueGenerator
    {
       string RuleName { get; }
       
       IEnumerable<ConfigurationRuleValue> GenerateValues();
    }
}
