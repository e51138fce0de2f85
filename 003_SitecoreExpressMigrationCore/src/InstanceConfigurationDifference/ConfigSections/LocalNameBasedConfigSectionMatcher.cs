/*
 * Matches any element, at any depth, whose local name equals the configured name, using ordinal
 * comparison.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
  /// <inheritdoc />
  public class LocalNameBasedConfigSectionMatcher : IConfigSectionMatcher
  {
    private readonly string localName;

    /// <inheritdoc />
    public LocalNameBasedConfigSectionMatcher(string pattern)
    {
      Assert.ArgumentNotNull(pattern, nameof(pattern));

      // Every "//" is removed, not just a leading one: "//settings" becomes "settings", and
      // "//a//b" becomes "ab".
      this.localName = pattern.Replace("//", string.Empty);
    }

    /// <inheritdoc />
    public bool MatchConfigSection(XmlElement element)
    {
      Assert.ArgumentNotNull(element, nameof(element));

      return element.LocalName.EqualsOrdinal(this.localName);
    }
  }
}
