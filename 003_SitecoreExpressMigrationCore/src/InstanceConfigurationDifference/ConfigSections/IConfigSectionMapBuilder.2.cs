using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
    /// <summary>
    /// Pairs each config section with a matcher that recognizes its elements.
    /// </summary>
    public interface IConfigSectionMapBuilder
    {
        IReadOnlyCollection<KeyValuePair<IConfigSectionMatcher, ConfigSection>> Build(IEnumerable<ConfigSection> configSections);
    }
}
