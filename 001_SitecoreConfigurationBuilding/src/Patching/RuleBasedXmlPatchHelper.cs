/*
 * Applies XML patches only where rule-prefixed "require" attributes agree with the roles
 * configured for that rule. Rules map a prefix to role values. The same rule check runs before a
 * patch node is processed and again before it patches a target. Rule define and require attributes
 * are kept out of the copied attributes. Rule namespaces are added to the namespaces the base
 * treats as specific.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System;
  using System.Collections.Generic;
  using System.Xml;

  using Sitecore.Configuration.Building.BooleanLogic;

  public class RuleBasedXmlPatchHelper : XmlPatchHelper
  {
    /// <summary>
    /// Lookups lowercase the attribute prefix before searching, so keys must be lowercase to match.
    /// </summary>
    private readonly IReadOnlyDictionary<string, string[]> instanceRules;

    public RuleBasedXmlPatchHelper(IReadOnlyDictionary<string, string[]> rules, IElementIdentification elementIdentification) : base(elementIdentification)
    {
      this.instanceRules = rules;
    }

    protected IReadOnlyDictionary<string, string[]> InstanceRules
    {
      get
      {
        return this.instanceRules;
      }
    }

    protected virtual string GetRuleNamespace(string ruleName)
    {
      // The rule name is lowercased into a fixed template, so "Role" and "role" yield the same
      // namespace.
      return string.Format("http://www.sitecore.net/xmlconfig/{0}/", ruleName.ToLowerInvariant());
    }

    protected override IEnumerable<IXmlNode> GetAttributesToCopy(IXmlElement element, XmlPatchNamespaces ns)
    {
      var result = new List<IXmlNode>();
      foreach (var attribute in base.GetAttributesToCopy(element, ns))
      {
        // An attribute whose prefix names no rule is copied unchanged.
        if (!this.InstanceRules.ContainsKey(attribute.Prefix.ToLowerInvariant()))
        {
          result.Add(attribute);
        }
        else
        {
          // A rule-prefixed attribute is copied unless its local name is the define or require
          // suffix, so those control attributes never reach the merged output.
          if (
            !attribute.LocalName.Equals(
              ConfigurationRulesDefaults.RuleDefineSuffix,
              StringComparison.InvariantCultureIgnoreCase)
            &&
            !attribute.LocalName.Equals(
              ConfigurationRulesDefaults.RuleRequireSuffix,
              StringComparison.InvariantCultureIgnoreCase))
          {
            result.Add(attribute);
          }
        }
      }

      return result;
    }

    protected override bool ShouldPatchNode(XmlNode target, IXmlElement patch, XmlPatchNamespaces ns)
    {
      // A target is patched only when the base check and the rule check both pass.
      return base.ShouldPatchNode(target, patch, ns) && this.NodeMatchesConfiguredRules(patch);
    }

    protected virtual bool NodeMatchesConfiguredRules(IXmlElement node)
    {
      var nodeAttributes = node.GetAttributes();
      foreach (var currentAttribute in nodeAttributes)
      {
        // Unprefixed attributes, prefixes without a rule and non-require names do not restrict the
        // node.
        if (string.IsNullOrEmpty(currentAttribute.Prefix)
            || !this.InstanceRules.ContainsKey(currentAttribute.Prefix.ToLowerInvariant())
            || !currentAttribute.LocalName.Equals(
              ConfigurationRulesDefaults.RuleRequireSuffix,
              StringComparison.InvariantCultureIgnoreCase))
        {
          continue;
        }

        // One failing require statement rejects the whole node.
        if (!this.MatchesConfiguredRoles(currentAttribute.Value, this.InstanceRules[currentAttribute.Prefix.ToLowerInvariant()]))
        {
          return false;
        }
      }

      // A node with no applicable require attributes always matches.
      return true;
    }

    protected virtual bool MatchesConfiguredRoles(string requiredRoleStatement, string[] rules)
    {
      // No configured roles, or an empty statement, means no restriction.
      if (rules == null || rules.Length == 0 || string.IsNullOrEmpty(requiredRoleStatement))
      {
        return true;
      }

      // The statement is tokenized against the configured roles and parsed into a single boolean.
      var tokens = this.GetTokenizer(requiredRoleStatement, rules).Tokenize();
      var parser = new Parser(tokens);
      return parser.Parse();
    }

    protected virtual Tokenizer GetTokenizer(string requiredRoleStatement, string[] roles)
    {
      return new Tokenizer(requiredRoleStatement, roles);
    }

    protected override bool ShouldProcessPatchNode(IXmlElement patchNode)
    {
      if (!base.ShouldProcessPatchNode(patchNode))
      {
        return false;
      }

      return this.NodeMatchesConfiguredRules(patchNode);
    }

    protected override bool IsSpecificNamespace(IXmlNode node, XmlPatchNamespaces patchNamespaces)
    {
      if (base.IsSpecificNamespace(node, patchNamespaces))
      {
        return true;
      }

      // additional namespaces from rules
      foreach (var rule in this.InstanceRules.Keys)
      {
        // The comparison ignores case.
        if (node.NamespaceURI.Equals(this.GetRuleNamespace(rule), StringComparison.InvariantCultureIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }
  }
}
