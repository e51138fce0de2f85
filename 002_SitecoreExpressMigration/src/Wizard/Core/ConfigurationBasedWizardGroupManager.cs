/*
 * Turns a wizard group key into a localized title in two steps: the key is looked up in a
 * key-to-title-key dictionary, and the title key found is translated by the localization service.
 * The dictionary starts empty and is filled by callers through the public property.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Core
{
  public class ConfigurationBasedWizardGroupManager : IWizardGroupManager
  {
    [ExcludeFromCodeCoverage]
    public ConfigurationBasedWizardGroupManager() : this(ServiceLocator.LocalizationService)
    {
    }

    public ConfigurationBasedWizardGroupManager(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      GroupKeyToTitleKeyMapping = new Dictionary<string, string>();
      LocalizationService = localizationService;
    }

    public Dictionary<string, string> GroupKeyToTitleKeyMapping { get; }

    public ILocalizationService LocalizationService { get; }

    public string GetTitleByKey(string groupKey)
    {
      // An unmapped key fails the assertion before any translation is tried; with the empty
      // starting dictionary, every key does.
      var found = GroupKeyToTitleKeyMapping.TryGetValue(groupKey, out var groupKeyToTitleKey);
      Assert.IsTrue(found, k => "Cannot find group info for key: " + k, groupKey);

      return LocalizationService.TranslateByKey(groupKeyToTitleKey);
    }
  }
}
