namespace Sitecore.Configuration.Building
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;

  /// <summary>
  /// Replaces "$(name)" in attribute values and text. Global variables are the
  /// &lt;sc.variable name="..." value="..."/&gt; elements of the root, environment variables are
  /// written "$(env:NAME)". A variable without a value is left as it is.
  /// </summary>
  public class ConfigurationVariablesReplacer : BaseConfigurationVariablesReplacer
  {
    private static readonly Regex VariableRegex = new Regex(@"\$\(([^)]+)\)");

    /// <summary>
    /// "$(0)", "$(1)"... take the parameters, any other "$(name)" the node's attribute of that
    /// name.
    /// </summary>
    public override void ReplaceVariables(XmlNode node, string[] parameters)
    {
      Replace(node, value => this.ReplaceVariables(value, node, parameters));
    }

    public override string ReplaceVariables(string value, XmlNode node, string[] parameters)
    {
      return Replace(
        value,
        name =>
        {
          int index;
          if (int.TryParse(name, out index))
          {
            return index < parameters.Length ? parameters[index] : null;
          }

          return node.Attributes?[name]?.Value;
        });
    }

    public override void ReplaceGlobalVariables(XmlNode rootNode)
    {
      var variables = new Dictionary<string, string>();
      foreach (XmlElement variable in rootNode.SelectNodes("sc.variable"))
      {
        variables[variable.GetAttribute("name")] = variable.GetAttribute("value");
      }

      Replace(rootNode, value => Replace(value, name => variables.TryGetValue(name, out var variableValue) ? variableValue : null));
    }

    public override void ReplaceEnvironmentVariables(XmlNode rootNode)
    {
      Replace(rootNode, value => Replace(value, name => name.StartsWith("env:", StringComparison.Ordinal) ? Environment.GetEnvironmentVariable(name.Substring(4)) : null));
    }

    private static string Replace(string value, Func<string, string> getVariable)
    {
      return VariableRegex.Replace(value, match => getVariable(match.Groups[1].Value) ?? match.Value);
    }

    /// <summary>
    /// Applies the replacement to every attribute and text below and including the node.
    /// </summary>
    private static void Replace(XmlNode node, Func<string, string> replace)
    {
      foreach (var valueNode in node.SelectNodes("descendant-or-self::*/@* | descendant::text()").Cast<XmlNode>().ToList())
      {
        if (valueNode.Value.Contains("$("))
        {
          valueNode.Value = replace(valueNode.Value);
        }
      }
    }
  }
}
