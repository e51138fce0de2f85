using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Globalization
{
  [UsedImplicitly]
  public class XamlDictionaryBasedLocalizationService : ILocalizationService
  {
    [NotNull]
    protected Dictionary<string, string> Translations { get; set; }

    /// <summary>
    /// Loads the translation dictionary once at construction, so every key must resolve when the
    /// service is first created.
    /// </summary>
    public XamlDictionaryBasedLocalizationService()
    {
      var dictionary = new ResourceDictionary {Source = new Uri("Globalization/TranslatedStrings.xaml", UriKind.Relative)};
      // Every entry must be a ResourceString keyed by a string; any other key or value type makes
      // this cast throw.
      Translations = dictionary.Keys.Cast<string>().ToDictionary(k => k, k => ((ResourceString)dictionary[k]).Value);
    }

    public string TranslateByKey(string key)
    {
      string result;
      // A missing key throws rather than falling back to the key text.
      if (!Translations.TryGetValue(key, out result))
        throw new InvalidOperationException($"Invalid translation for key: {key}");
      return result;
    }
  }
}
