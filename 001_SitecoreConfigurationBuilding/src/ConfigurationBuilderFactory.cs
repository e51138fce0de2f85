namespace Sitecore.Configuration.Building
{
  using System.Collections.Specialized;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;

  public static class ConfigurationBuilderFactory
  {
    /// <summary>
    /// The file whose appSettings define the instance's rules ("role:define" and the like).
    /// </summary>
    public const string RulesConfigurationFile = "web.config";

    /// <summary>
    /// A builder over the file system whose rules are the "&lt;rule&gt;:define" appSettings of its
    /// web.config; without that file every rule takes its default.
    /// </summary>
    public static ConfigurationBuilder Create(BaseConfigurationFileSystemProxy fileSystem)
    {
      Assert.ArgumentNotNull(fileSystem, "fileSystem");

      var ruleSettings = new NameValueCollection();
      if (fileSystem.FileExists(RulesConfigurationFile))
      {
        foreach (XmlElement setting in fileSystem.ReadXmlDocument(RulesConfigurationFile).SelectNodes("/configuration/appSettings/add"))
        {
          ruleSettings.Add(setting.GetAttribute("key"), setting.GetAttribute("value"));
        }
      }

      return new ConfigurationBuilder(
        new RuleBasedConfigPatcherFactory(new PredefinedRulesSource(ruleSettings)),
        new ConfigurationAppender(fileSystem, new ConfigurationVariablesReplacer()),
        fileSystem);
    }
  }
}
