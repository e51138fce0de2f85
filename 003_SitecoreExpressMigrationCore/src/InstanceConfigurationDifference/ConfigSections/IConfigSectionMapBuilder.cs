using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
  /// <summary>
  /// Exposes methods to create a map of configuration section matchers and matching configuration sections.
  /// </summary>
  public interface IConfigSectionMapBuilder
  {
    /// <summary>
    /// Builds a map of configuration section matchers and matching configuration sections.
    /// </summary>
    /// <param name="configSections">The configuration sections.</param>
    /// <returns>A map of configuration section matchers and matching configuration sections.</returns>
    IReadOnlyCollection<KeyValuePair<IConfigSectionMatcher, ConfigSection>> Build(IEnumerable<ConfigSection> configSections);
  }

  /// <inheritdoc />
  public class ConfigSectionMapBuilder : IConfigSectionMapBuilder
  {
    private static IConfigSectionMatcher CreateConfigSectionMatcher(ConfigSection configSection)
    {
      // A leading "//" means "match this element name anywhere"; any other path is matched as a
      // full path from the root.
      if (configSection.Path.StartsWith("//"))
      {
        return new LocalNameBasedConfigSectionMatcher(configSection.Path);
      }

      return new ElementPathBasedConfigSectionMatcher(configSection.Path);
    }

    /// <summary>
    /// Builds a map of configuration section matchers and matching configuration sections.
    /// </summary>
    /// <param name="configSections">The configuration sections.</param>
    /// <returns>A map of configuration section matchers and matching configuration sections.</returns>
    public IReadOnlyCollection<KeyValuePair<IConfigSectionMatcher, ConfigSection>> Build(IEnumerable<ConfigSection> configSections)
    {
      Assert.ArgumentNotNull(configSections, nameof(configSections));

      // The order of sections is kept, so callers that take the first match get the order in which
      // the sections were configured.
      var collection = new List<KeyValuePair<IConfigSectionMatcher, ConfigSection>>();

      foreach (var configSection in configSections)
      {
        var configSectionMatcher = CreateConfigSectionMatcher(configSection);
        collection.Add(new KeyValuePair<IConfigSectionMatcher, ConfigSection>(configSectionMatcher, configSection));
      }

      return collection;
    }
  }
}
