/*
 * Builds config patchers whose merge helper checks each element's rule statements against the
 * rules of a given source.
 */
namespace Sitecore.Configuration.Building
{
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;
  using Sitecore.Configuration.Building.Patching;

  /// <summary>
  /// Patchers that keep or drop elements by their "&lt;rule&gt;:require" statements against the
  /// rules of the given source.
  /// </summary>
  public class RuleBasedConfigPatcherFactory : IConfigPatcherFactory
  {
    private readonly BaseConfigurationRulesSource rulesSource;

    public RuleBasedConfigPatcherFactory(BaseConfigurationRulesSource rulesSource)
    {
      Assert.ArgumentNotNull(rulesSource, "rulesSource");

      this.rulesSource = rulesSource;
    }

    public ConfigPatcher Create(XmlNode initialConfiguration)
    {
      // The rules are fetched at every Create call, so each patcher uses the rules as they stand
      // when it is created.
      var xmlPatchHelper = new RuleBasedXmlPatchHelper(this.rulesSource.GetConfigurationRules(), new ElementIdentification());
      // The set and patch namespaces are the ConfigPatcher constants, which the helper uses to
      // recognise patch instructions.
      return new ConfigPatcher(initialConfiguration, new XmlPatcher(ConfigPatcher.SetNamespace, ConfigPatcher.PatchNamespace, xmlPatchHelper));
    }
  }
}
