/*
 * Builds every combination of rule values across all rule names, as a Cartesian product.
 * Generators that share a rule name are pooled, so each name contributes one dimension. The
 * product starts from one empty combination and multiplies it by each name's values in turn. The
 * result is built lazily by chained iterators, so the value generators run again each time the
 * result is enumerated. For example, rule A with values {a1, a2} and rule B with {b1} give "A =>
 * a1; B => b1" and "A => a2; B => b1".
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
  /// <inheritdoc />
  public class ConfigurationRuleCombinationGenerator : IConfigurationRuleCombinationGenerator
  {
    private readonly IConfigurationRuleValueGenerator[] valueGenerators;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRuleCombinationGenerator" /> class.
    /// </summary>
    /// <param name="valueGenerators">The value generators.</param>
    public ConfigurationRuleCombinationGenerator(IEnumerable<IConfigurationRuleValueGenerator> valueGenerators)
    {
      Assert.ArgumentNotNull(valueGenerators, nameof(valueGenerators));
      // Copied to an array, so the generator list is fixed at construction.
      this.valueGenerators = valueGenerators.ToArray();
    }

    private static ConfigurationRuleCombination MergeCombinationWithRuleValue(ConfigurationRuleCombination combination, ConfigurationRuleValue ruleValue)
    {
      Assert.ArgumentNotNull(combination, nameof(combination));
      Assert.ArgumentNotNull(ruleValue, nameof(ruleValue));

      var newRuleValuesList = combination.RuleValues.ToList();
      // Rule names are matched here with ordinal string equality.
      var currentIndex = newRuleValuesList.FindIndex(x => x.RuleName == ruleValue.RuleName);

      if (currentIndex < 0)
      {
        // If the combination has no value for this rule, the new value is appended, and the new
        // combination's constructor places it in name order.
        newRuleValuesList.Add(new ConfigurationRuleValue(ruleValue.RuleName, ruleValue.Values));
      }
      else
      {
        var existingValues = newRuleValuesList[currentIndex].Values;
        // If the rule is already present, the two value lists are unioned, so {x} merged with {x,
        // y} gives {x, y}.
        var mergedNodeValues = existingValues.Concat(ruleValue.Values).Distinct();

        newRuleValuesList[currentIndex] = new ConfigurationRuleValue(ruleValue.RuleName, mergedNodeValues);
      }

      // Returns a new combination; the input combination is left unchanged.
      return new ConfigurationRuleCombination(newRuleValuesList);
    }

    private static IEnumerable<ConfigurationRuleCombination> MultiplyAllRules(IEnumerable<IConfigurationRuleValueGenerator> valueGenerators)
    {
      // The seed is a single combination with no rule values, so the first rule's values become
      // single-entry combinations.
      var aggregatedCombinations = new ConfigurationRuleCombination(Enumerable.Empty<ConfigurationRuleValue>()).ToEnumerable();

      var groupedGenerators = valueGenerators.GroupBy(x => x.RuleName);
      foreach (var grouping in groupedGenerators)
      {
        // Distinct uses value equality, which compares the rule name and the sorted values, so the
        // same subset produced by two generators of one name appears only once.
        var currentRuleValues = grouping.SelectMany(x => x.GenerateValues()).Distinct();

        // If a rule name yields no values, every later product is empty, so the whole result is
        // empty.
        aggregatedCombinations = MultiplyRule(aggregatedCombinations, currentRuleValues);
      }

      return aggregatedCombinations;
    }

    private static IEnumerable<ConfigurationRuleCombination> MultiplyRule(IEnumerable<ConfigurationRuleCombination> aggregatedCombinations, IEnumerable<ConfigurationRuleValue> ruleValues)
    {
      // The rule values are materialized once per enumeration, so they are not regenerated for
      // each existing combination.
      var currentRuleValues = ruleValues.ToArray();

      foreach (var aggregatedCombination in aggregatedCombinations)
      {
        foreach (var currentRuleValue in currentRuleValues)
        {
          yield return MergeCombinationWithRuleValue(aggregatedCombination, currentRuleValue);
        }
      }
    }

    /// <summary>
    /// Generates the combinations.
    /// </summary>
    /// <returns>Returns combinations based on configured rule values.</returns>
    public IEnumerable<ConfigurationRuleCombination> GenerateCombinations()
    {
      if (this.valueGenerators.Length == 0)
      {
        // With no generators the result is empty, rather than a single empty combination.
        return Enumerable.Empty<ConfigurationRuleCombination>();
      }

      return MultiplyAllRules(this.valueGenerators);
    }
  }
}
