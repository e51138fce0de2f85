/*
 * Looks up translated strings by key in a string-to-string table loaded from a XAML resource
 * dictionary. CreateScopedService copies the table and overlays the entries from a translations
 * reader. It then wraps the copy in a new instance, so the instance it was called on is not
 * changed. TryTranslateByKey falls back to the key when a key is missing, while TranslateByKey
 * throws.
 */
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

    public XamlDictionaryBasedLocalizationService()
    {
      var dictionary = new ResourceDictionary {Source = new Uri("Globalization/TranslatedStrings.xaml", UriKind.Relative)};
      // Each key is cast to string and each value to ResourceString, so an entry of any other type
      // makes the cast throw and the constructor fail.
      Translations = dictionary.Keys.Cast<string>().ToDictionary(k => k, k => ((ResourceString)dictionary[k]).Value);
    }

    /// <summary>
    /// Uses the given translations as they are (CreateScopedService passes a merged copy).
    /// </summary>
    protected XamlDictionaryBasedLocalizationService([NotNull] Dictionary<string, string> translations)
    {
      Translations = translations;
    }

    public ILocalizationService CreateScopedService(ITranslationsReader translationsReader)
    {
      Assert.ArgumentNotNull(translationsReader, nameof(translationsReader));

      // Copying first leaves this instance's table untouched by the overlay below.
      var translations = new Dictionary<string, string>(Translations);
      foreach (var translation in translationsReader.GetTranslations())
      {
        // The indexer lets a reader entry replace an existing key. If the reader yields the same
        // key twice, the later value wins.
        translations[translation.Key] = translation.Value;
      }

      return new XamlDictionaryBasedLocalizationService(translations);
    }

    public bool TryTranslateByKey(string key, out string result)
    {
      if (Translations.TryGetValue(key, out result))
        return true;

      // A missing key gives the key itself.
      result = key;
      return false;
    }

    public string TranslateByKey(string key)
    {
      string result;
      // Unlike TryTranslateByKey, a missing key here is an error and not a fallback.
      if (!Translations.TryGetValue(key, out result))
        throw new InvalidOperationException($"Invalid translation for key: {key}");
      return result;
    }
  }
}
