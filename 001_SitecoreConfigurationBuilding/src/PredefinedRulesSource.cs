/*
 * Supplies rule settings held in memory. The collection given to the constructor is kept as it is
 * and returned by the GetRuleSettings override, so later changes to it remain visible.
 */
namespace Sitecore.Configuration.Building
{
  using System.Collections.Specialized;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;

  /// <summary>
  /// Rules from given "&lt;rule&gt;:define" settings instead of a configuration file.
  /// </summary>
  public class PredefinedRulesSource : BaseConfigurationRulesSource
  {
    private readonly NameValueCollection ruleSettings;

    public PredefinedRulesSource(NameValueCollection ruleSettings)
    {
      Assert.ArgumentNotNull(ruleSettings, "ruleSettings");

      this.ruleSettings = ruleSettings;
    }

    protected override NameValueCollection GetRuleSettings()
    {
      return this.ruleSettings;
    }
  }
}
