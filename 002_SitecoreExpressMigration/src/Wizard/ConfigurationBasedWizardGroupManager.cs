/*
 * Turns a wizard group key into a translated title in two lookups. GroupKeyToTitleKeyMapping maps
 * the group key to a title key, and the localization service translates that title key. The
 * mapping starts empty.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard
{
  [UsedImplicitly]
  public class ConfigurationBasedWizardGroupManager : IWizardGroupManager
  {
    [NotNull]
    [UsedImplicitly]
    public Dictionary<string, string> GroupKeyToTitleKeyMapping { get; protected set; }

    [NotNull]
    [UsedImplicitly]
    public ILocalizationService LocalizationService { get; protected set; }

    /// <summary>
    /// Uses the shared localization service from ServiceLocator.
    /// </summary>
    public ConfigurationBasedWizardGroupManager()
      : this(ServiceLocator.LocalizationService)
    {
    }

    public ConfigurationBasedWizardGroupManager([NotNull] ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, "localizationService");

      GroupKeyToTitleKeyMapping = new Dictionary<string, string>();
      LocalizationService = localizationService;
    }

    public string GetTitleByKey(string groupKey)
    {
      string titleKey;
      // An unknown group key fails this assertion. A known group key whose title key has no
      // translation makes TranslateByKey throw.
      Assert.IsTrue(
        GroupKeyToTitleKeyMapping.TryGetValue(groupKey, out titleKey), 
        k => $"Cannot find group info for key: {k}", groupKey);
      return LocalizationService.TranslateByKey(titleKey);
    }
  }
}
