/*
 * Builds the configuration rule dictionary from raw name/value settings that a subclass supplies
 * through GetRuleSettings. GetConfigurationRules runs three steps in order: fetch the settings,
 * keep only keys ending in a colon plus the rule-define suffix and split their values into
 * lowercase, de-duplicated lists, then normalize the result in place. Normalization fills defaults
 * for missing or empty role, search and env entries. It also expands each configured role through
 * the nested mappers, which add roles derived from it.
 */
namespace Sitecore.Configuration.Building.Abstractions
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Text.RegularExpressions;

  using Sitecore.Configuration.Building.Diagnostics;

  public abstract class BaseConfigurationRulesSource
  {
    /// <summary>
    /// Matches only "dedicated-publishing" in any letter case and returns publishing, publishing-1
    /// and the role as given. Any other role yields nothing, so the caller keeps only its own copy
    /// of it.
    /// </summary>
    protected class PublishingRoleMapper : IRoleMapper
    {
      public string[] GetRolesForRole(string role)
      {
        if (string.Compare(role, "dedicated-publishing", StringComparison.InvariantCultureIgnoreCase) == 0)
          return new[] { "publishing", "publishing-1", role };

        return new string[0];
      }
    }

    protected class NumericRoleMapper : IRoleMapper
    {
      #region Fields

      /// <summary>
      /// Group 1 greedily takes everything before the last hyphen that is followed by trailing
      /// digits, with no separators allowed, so "a-b-3" gives "a-b".
      /// </summary>
      private static Regex regex = new Regex(@"([^|;,]+)\-(\d+)$");

      #endregion

      #region Public methods

      /// <summary>
      /// "cm-2" returns ["cm", "cm-2"]; a role with no hyphen and trailing digits returns an empty
      /// array.
      /// </summary>
      public string[] GetRolesForRole(string role)
      {
        var match = regex.Match(role);
        if (match.Success && match.Groups.Count >= 1)
        {
          var result = new List<string>();

          var paramRole = match.Groups[1].Value;

          result.Add(paramRole);
          result.Add(role);

          return result.ToArray();
        }

        return new string[0];
      }
      #endregion
    }

    protected interface IRoleMapper
    {
      #region Public methods

      string[] GetRolesForRole(string role);

      #endregion
    }

    #region Public methods

    public virtual IReadOnlyDictionary<string, string[]> GetConfigurationRules()
    {
      var ruleCollection = this.GetRuleSettings();
      var reader = this.ExtractReaderRules(ruleCollection);

      this.NormalizeKnownRules(reader);

      return reader;
    }

    #endregion

    #region Protected members

    protected abstract NameValueCollection GetRuleSettings();

    protected virtual Dictionary<string, string[]> ExtractReaderRules(NameValueCollection ruleCollection)
    {
      Assert.ArgumentNotNull(ruleCollection, "ruleCollection");

      var readerRules = new Dictionary<string, string[]>();

      foreach (string ruleKey in ruleCollection.Keys)
      {
        var normalizedRuleKey = ruleKey.Trim().ToLowerInvariant();

        if (normalizedRuleKey.EndsWith(
          string.Format(":{0}", ConfigurationRulesDefaults.RuleDefineSuffix),
          StringComparison.InvariantCultureIgnoreCase))
        {
          var rules = this.GetConfiguredRules(ruleCollection[ruleKey]);

          // The name is the trimmed, lowercased key up to its last colon, so " Role:" plus the
          // suffix becomes "role". Two keys that normalize to the same name make Add throw.
          var name = normalizedRuleKey.Substring(0, normalizedRuleKey.LastIndexOf(":", StringComparison.Ordinal));

          readerRules.Add(name, rules);
        }
      }

      return readerRules;
    }

    /// <summary>
    /// Null yields no values. An empty string yields a single empty value, which the normalizers
    /// treat as unset.
    /// </summary>
    protected virtual string[] GetConfiguredRules(string ruleDefinition)
    {
      if (ruleDefinition == null)
      {
        return new string[0];
      }

      if (ruleDefinition == string.Empty)
      {
        return new string[] { string.Empty };
      }

      // Each token is trimmed. Tokens with inner whitespace fail the regex, so their group is
      // empty and they are dropped along with blank tokens. The rest are lowercased and
      // de-duplicated, keeping first order: " CM | cd-1,cm" gives ["cm", "cd-1"].
      return ruleDefinition.Split("|,;".ToCharArray())
          .Select(r => Regex.Match(r, @"^\s*(\S*)\s*$").Groups[1].Value)
          .Where(s => s.Length > 0)
          .Select(x => x.ToLowerInvariant())
          .Distinct()
          .ToArray();
    }

    /// <summary>
    /// Each step reads and writes only its own key.
    /// </summary>
    protected virtual void NormalizeKnownRules(Dictionary<string, string[]> rules)
    {
      Assert.ArgumentNotNull(rules, "rules");

      this.NormalizeRoles(rules);
      this.NormalizeSearchProvider(rules);
      this.NormalizeEnvironment(rules);
    }

    protected virtual void NormalizeRoles(Dictionary<string, string[]> rules)
    {
      Assert.ArgumentNotNull(rules, "rules");

      if (rules.ContainsKey("role"))
      {
        // A missing value, an empty array or a lone empty string all fall back to the lowercased
        // standalone role name.
        if (rules["role"] == null ||
            rules["role"].Length == 0 ||
            (rules["role"].Length == 1 && string.IsNullOrEmpty(rules["role"][0])))
        {
          rules["role"] = new[] { SitecoreRole.Standalone.Name.ToLowerInvariant() };
        }
        else
        {
          rules["role"] = this.PreprocessConfiguredRoles(rules["role"]);
        }
      }
      else
      {
        rules.Add("role", new[] { SitecoreRole.Standalone.Name.ToLowerInvariant() });
      }
    }

    protected virtual void NormalizeEnvironment(Dictionary<string, string[]> rules)
    {
      Assert.ArgumentNotNull(rules, "rules");

      if (!rules.ContainsKey("env"))
      {
        rules.Add("env", new[] { string.Empty });
        return;
      }

      // Only the first element is checked for null; an existing [""] is kept as it is.
      if (rules["env"] == null ||
          rules["env"].Length == 0 ||
          rules["env"][0] == null)
      {
        rules["env"] = new[] { string.Empty };
      }
    }

    protected virtual void NormalizeSearchProvider(Dictionary<string, string[]> rules)
    {
      Assert.ArgumentNotNull(rules, "rules");

      if (!rules.ContainsKey("search"))
      {
        rules.Add("search", new[] { "lucene" });
        return;
      }

      // Missing, empty or blank-first search values default to "lucene".
      if (rules["search"] == null ||
          rules["search"].Length == 0 ||
          string.IsNullOrEmpty(rules["search"][0]))
      {
        rules["search"] = new[] { "lucene" };
      }
    }

    protected virtual string[] PreprocessConfiguredRoles(string[] roles)
    {
      Assert.ArgumentNotNull(roles, "roles");

      // Derived roles are not fed back through the mappers, so "publishing-1" is not split any
      // further.
      var mappers = new List<IRoleMapper>(new IRoleMapper[]
      {
        new NumericRoleMapper(),
        new PublishingRoleMapper()
      });

      var result = new List<string>();

      foreach (var role in roles)
      {
        foreach (var roleMapper in mappers)
        {
          result.AddRange(roleMapper.GetRolesForRole(role));
        }

        result.Add(role);
      }

      // ["cd-1", "dedicated-publishing"] gives [cd, cd-1, publishing, publishing-1,
      // dedicated-publishing]: mapper output comes first, then each role, with the first
      // occurrence kept.
      return result.Select(x => x.ToLowerInvariant()).Distinct().ToArray();
    }

    #endregion
  }
}
