/*
 * Holds one set of rule values, keeping at most one value per rule name. The values are normalized
 * at construction, so two combinations built from the same values in any order are equal and have
 * the same hash code. This lets combinations be compared and deduplicated by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
  /// <summary>
  /// The configuration rule combination.
  /// </summary>
  public class ConfigurationRuleCombination
  {
    /// <summary>
    /// Compares rule values by rule name only; it is shared by all instances because it holds no
    /// state.
    /// </summary>
    private static readonly RuleNameEqualityComparer RuleNameComparer = new RuleNameEqualityComparer();
    private readonly ConfigurationRuleValue[] ruleValues;
    
    /// <summary>
    /// Gets the rule values.
    /// </summary>
    /// <value>
    /// The rule values.
    /// </value>
    public IReadOnlyCollection<ConfigurationRuleValue> RuleValues => this.ruleValues;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRuleCombination" /> class.
    /// </summary>
    /// <param name="ruleValues">The rule values.</param>
    public ConfigurationRuleCombination(IEnumerable<ConfigurationRuleValue> ruleValues)
    {
      Assert.ArgumentNotNull(ruleValues, nameof(ruleValues));

      // Distinct with the name comparer keeps the first value seen for each rule name and drops
      // later ones with the same name. Sorting by name then fixes the order, so [B, A] and [A, B]
      // produce the same array.
      this.ruleValues = ruleValues
                        .Distinct(RuleNameComparer)
                        .OrderBy(x => x.RuleName)
                        .ToArray();
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      var foreign = obj as ConfigurationRuleCombination;
      
      // Arrays are compared element by element with ConfigurationRuleValue.Equals, which compares
      // the rule name and the sorted values. This relies on both arrays already being sorted.
      return foreign != null &&
            ((IStructuralEquatable)this.ruleValues).Equals(foreign.ruleValues, EqualityComparer<ConfigurationRuleValue>.Default);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // Hashes the same sorted elements that Equals compares, so equal combinations get equal hash
      // codes.
      return ((IStructuralEquatable)this.ruleValues).GetHashCode(EqualityComparer<ConfigurationRuleValue>.Default);
    }

    /// <inheritdoc />
    public override string ToString()
    {
      // For example, "A => x; B => y,z", built from each value's ToString.
      return string.Join("; ", this.RuleValues);
    }

    /// <summary>
    /// Two values count as the same rule when their names are equal under ordinal comparison; their
    /// value lists are not compared.
    /// </summary>
    private class RuleNameEqualityComparer : IEqualityComparer<ConfigurationRuleValue>
    {
      /// <inheritdoc />
      public bool Equals(ConfigurationRuleValue x, ConfigurationRuleValue y)
      {
        if (ReferenceEquals(x, y))
        {
          return true;
        }

        if (x == null)
        {
          return false;
        }

        if (y == null)
        {
          return false;
        }

        return string.Equals(x.RuleName, y.RuleName);
      }
      
      /// <inheritdoc />
      public int GetHashCode(ConfigurationRuleValue obj)
      {
        return obj.RuleName.GetHashCode();
      }
    }
  }
}
