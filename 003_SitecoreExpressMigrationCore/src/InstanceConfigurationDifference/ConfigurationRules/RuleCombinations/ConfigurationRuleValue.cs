using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations
{
  /// <summary>
  /// The configuration rule value.
  /// </summary>
  public class ConfigurationRuleValue
  {
    private readonly string[] values;

    /// <summary>
    /// Gets the name of the rule.
    /// </summary>
    /// <value>
    /// The name of the rule.
    /// </value>
    public string RuleName { get; }
    
    /// <summary>
    /// Gets the values.
    /// </summary>
    /// <value>
    /// The values.
    /// </value>
    public IReadOnlyCollection<string> Values => this.values;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationRuleValue" /> class.
    /// </summary>
    /// <param name="ruleName">Name of the rule.</param>
    /// <param name="values">The values.</param>
    public ConfigurationRuleValue(string ruleName, IEnumerable<string> values)
    {
      Assert.ArgumentNotNullOrEmpty(ruleName, nameof(ruleName));
      Assert.ArgumentNotNull(values, nameof(values));

      this.RuleName = ruleName;
      // Duplicate values are removed and the rest sorted ordinally, so the same set in any order
      // gives equal objects and equal hashes.
      this.values = values.Distinct().OrderBy(x => x, StringComparer.Ordinal).ToArray();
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

      var foreign = obj as ConfigurationRuleValue;
      if (foreign == null)
      {
        return false;
      }

      if (!string.Equals(this.RuleName, foreign.RuleName))
      {
        return false;
      }

      return ((IStructuralEquatable)this.values).Equals(foreign.values, EqualityComparer<string>.Default);
    }
    
    /// <inheritdoc />
    public override int GetHashCode()
    {
      var results = ((IStructuralEquatable)this.values).GetHashCode(EqualityComparer<string>.Default);

      // Mixes the name hash with the hash of the sorted values; 397 is an odd prime multiplier
      // that spreads out names whose hashes are close.
      return (this.RuleName.GetHashCode() * 397) ^ results;
    }

    /// <inheritdoc />
    public override string ToString()
    {
      return $"{RuleName} => {string.Join(",", this.values)}";
    }
  }
}
