/*
 * Builds a complete, merged Sitecore configuration XML from an instance's files, either from a
 * config file on disk or from a location provider, and can also trace the building process under a
 * given set of rules. Both BuildConfiguration overloads follow the same order. First a
 * configuration file-system proxy is made, then a builder is created over it, the sitecore section
 * is read through the proxy, the layered configuration files are described through the same proxy,
 * and finally Build merges them. TraceConfigurationBuilding uses a caller-supplied proxy and a
 * rules source built from a ConfigurationRuleCombination, and streams events to a receiver instead
 * of returning a document.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Abstractions;
using System.Xml;

using Sitecore.Configuration.Building;
using Sitecore.Configuration.Building.Abstractions;
using Sitecore.Configuration.Building.Layering;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class SitecoreConfigurationBuilder : IConfigurationBuilder
  {
    /// <summary>
    /// Relative name of the root configuration file, resolved by the proxy against whatever root it
    /// uses.
    /// </summary>
    public const string DefaultInstanceConfigurationFile = "web.config";

    private readonly ISitecoreSectionReader sitecoreSectionReader;

    public SitecoreConfigurationBuilder(ISitecoreSectionReader scSectionReader)
    {
      Assert.ArgumentNotNull(scSectionReader, "scSectionReader");

      this.sitecoreSectionReader = scSectionReader;
    }

    public SitecoreConfigurationBuilder() : this(new SitecoreSectionReader())
    {
    }
    
    /// <summary>
    /// Turns each rule value into a "&lt;name&gt;:define" entry. For example, RuleName "role" with
    /// Values ["ContentManagement", "Indexing"] gives the key "role:define" with the value
    /// "ContentManagement,Indexing". An empty Values list gives an empty string. If two rule values
    /// share a name, NameValueCollection.Add joins their values under one key with a comma.
    /// </summary>
    private static NameValueCollection ConvertToRuleDefinitions(ConfigurationRuleCombination ruleCombination)
    {
      var nameValueCollection = new NameValueCollection();
      foreach (var ruleValue in ruleCombination.RuleValues)
      {
        var definitionName = $"{ruleValue.RuleName}:define";
        var definitionValue = string.Join(",", ruleValue.Values);

        nameValueCollection.Add(definitionName, definitionValue);
      }

      return nameValueCollection;
    }

    public XmlDocument BuildConfiguration(string appConfigFilePath)
    {
      Assert.ArgumentNotNullOrEmpty(appConfigFilePath, "appConfigFilePath");
      
      // The directory of the config file becomes the root for every relative include.
      // Path.GetDirectoryName returns null for a drive root such as "C:\", which triggers the
      // exception below.
      var rootDirectory = Path.GetDirectoryName(appConfigFilePath);
      if (rootDirectory == null)
      {
        throw new InvalidOperationException(
          $"Unable to resolve directory for the specified App.config file: '{appConfigFilePath}'.");
      }
      
      var sitecoreConfigProxy = new FileSystemToConfigurationFileSystemProxyAdapter(
        rootDirectory,
        new FileSystem());

      var configurationBuilder = ConfigurationBuilderFactory.Create(sitecoreConfigProxy);
      var sitecoreSectionXml = this.sitecoreSectionReader.ReadSitecoreSection(appConfigFilePath, sitecoreConfigProxy);
      var layeredConfigFiles = new LayeredConfigurationFiles(sitecoreConfigProxy);

      return configurationBuilder.Build(sitecoreSectionXml, layeredConfigFiles);
    }

    public XmlDocument BuildConfiguration(IReadOnlyLocationProvider locationProvider)
    {
      Assert.ArgumentNotNull(locationProvider, "locationProvider");
      // This check runs first, so a location without web.config fails with the provider key in the
      // message rather than failing later inside the section reader.
      if (!locationProvider.FileExists(DefaultInstanceConfigurationFile))
      {
        throw new InvalidOperationException(
          $"Unable to find {DefaultInstanceConfigurationFile} file inside the specified location provider. " +
          $"Provider key: '{locationProvider.Key}'.");
      }

      var sitecoreConfigProxy = new LocationProviderToConfigurationFileSystemProxy(locationProvider);
      var configurationBuilder = ConfigurationBuilderFactory.Create(sitecoreConfigProxy);
      var sitecoreSectionXml = this.sitecoreSectionReader.ReadSitecoreSection(
        DefaultInstanceConfigurationFile,
        sitecoreConfigProxy);
      var layeredConfigFiles = new LayeredConfigurationFiles(sitecoreConfigProxy);
      
      return configurationBuilder.Build(sitecoreSectionXml, layeredConfigFiles);
    }

    public void TraceConfigurationBuilding(
      BaseConfigurationFileSystemProxy fileSystem,
      ConfigurationRuleCombination definedRules,
      IConfigurationTraceEventsReceiver traceEventsReceiver)
    {
      Assert.ArgumentNotNull(fileSystem, "fileSystem");
      Assert.ArgumentNotNull(definedRules, "definedRules");
      Assert.ArgumentNotNull(traceEventsReceiver, "traceEventsReceiver");

      // The rules are fixed in advance rather than read from the configuration itself, so patches
      // are applied or skipped according to exactly the supplied combination.
      var rulesSource = new PredefinedRulesSource(ConvertToRuleDefinitions(definedRules));
      var rulesFactory = new RuleBasedConfigPatcherFactory(rulesSource);

      // Configuration builder
      var configurationDecorator = new ConfigurationAppender(
        fileSystem,
        new ConfigurationVariablesReplacer());

      var tracingConfigurationBuilder = new TracingConfigurationBuilder(
        rulesFactory,
        configurationDecorator,
        fileSystem);

      var sitecoreSectionXml = this.sitecoreSectionReader.ReadSitecoreSection(
        DefaultInstanceConfigurationFile,
        fileSystem);

      // The layered files are read through the same proxy as the section, so both see one
      // consistent set of files, and the cache when the proxy caches.
      var layeredConfigFiles = new LayeredConfigurationFiles(fileSystem);

      tracingConfigurationBuilder.TraceConfigurationBuilding(sitecoreSectionXml, layeredConfigFiles, traceEventsReceiver);
    }
  }
}
