namespace Sitecore.Configuration.Building
{
  /// <summary>
  /// Local names of the rule attributes and settings: "&lt;rule&gt;:define" names the values an
  /// instance defines for a rule, "&lt;rule&gt;:require" holds the statement an element needs.
  /// </summary>
  public static class ConfigurationRulesDefaults
  {
    public const string RuleDefineSuffix = "define";

    public const string RuleRequireSuffix = "require";
  }
}
