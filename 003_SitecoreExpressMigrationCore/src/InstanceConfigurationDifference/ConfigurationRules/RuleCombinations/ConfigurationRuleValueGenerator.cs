/*
 * Enumerates, for one rule name, the subsets of its distinct possible values up to a maximum size,
 * each as a ConfigurationRuleValue. Subsets are produced in index order by a recursive helper, and
 * each one appears only once. For example, values {x, y, z} with a maximum of 2 give {x}, {y},
 * {z}, {x, y}, {x, z} and {y, z}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
  /// <inheritdoc />
  public class ConfigurationRuleValueGenerator : IConfigurationRuleValueGenerator
  {
    private readonly int maxCombinationLength;
    private readonly string[] possibleValues;

    /// <inheritdoc />
    public string RuleName { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRuleValueGenerator" /> class.
    /// </summary>
    /// <param name="ruleName">Name of the rule.</param>
    /// <param name="possibleValues">The possible values.</param>
    /// <param name="maxCombinationLength">Length of the max combination.</param>
    public ConfigurationRuleValueGenerator(string ruleName, IEnumerable<string> possibleValues, int maxCombinationLength)
    {
      Assert.ArgumentNotNullOrEmpty(ruleName, nameof(ruleName));
      Assert.ArgumentNotNull(possibleValues, nameof(possibleValues));
      Assert.ArgumentCondition(maxCombinationLength > 0, $"{nameof(maxCombinationLength)}", "Combination length should be more than 0");

      RuleName = ruleName;
      this.possibleValues = possibleValues.Distinct().ToArray();
      // The maximum size is capped at the number of distinct values, so the int.MaxValue default
      // means subsets of every size. With no possible values the cap becomes 0, even though the
      // argument had to be positive.
      this.maxCombinationLength = Math.Min(maxCombinationLength, this.possibleValues.Length);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRuleValueGenerator" /> class.
    /// </summary>
    /// <param name="ruleName">Name of the rule.</param>
    /// <param name="possibleValues">The possible values.</param>
    public ConfigurationRuleValueGenerator(string ruleName, IEnumerable<string> possibleValues)
      : this(ruleName, possibleValues, int.MaxValue)
    {
    }

    /// <summary>
    /// Picks each value from offset onward, then completes the subset only from later indices, so
    /// {y, x} is never produced alongside {x, y}. Only a call that reaches count 1 yields anything,
    /// so a call with count 0 yields nothing.
    /// </summary>
    private static IEnumerable<IEnumerable<string>> GetCombinations(string[] array, int offset, int count)
    {
      for (var i = offset; i < array.Length; i++)
      {
        var currentEntry = new[] { array[i] };

        if (count == 1)
        {
          yield return currentEntry;
        }
        else
        {
          foreach (var recursionResult in GetCombinations(array, i + 1, count - 1))
          {
            yield return currentEntry.Concat(recursionResult);
          }
        }
      }
    }

    /// <inheritdoc />
    public IEnumerable<ConfigurationRuleValue> GenerateValues()
    {
      if (this.possibleValues.Length == 0)
      {
        yield break;
      }

      // Sizes run from 0 to the cap. The pass with count 0 yields no subsets, so the empty subset
      // is not produced.
      for (var i = 0; i <= maxCombinationLength; i++)
      {
        foreach (var curCombination in GetCombinations(this.possibleValues, offset: 0, count: i))
        {
          // The ConfigurationRuleValue constructor sorts the subset ordinally, which does not
          // change membership.
          yield return new ConfigurationRuleValue(RuleName, curCombination);
        }
      }
    }
  }
}
