/*
 * Loads translated strings from a XAML resource dictionary and flattens them into a key-to-text
 * map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Globalization
{
  [ExcludeFromCodeCoverage]
  public class XamlDictionaryTranslationsReader : ITranslationsReader
  {
    public IDictionary<string, string> GetTranslations()
    {
      var resources = new ResourceDictionary {Source = this.GetResourceUri()};
      // Every key must be a string and every value a ResourceString, otherwise the cast throws.
      return resources.Keys.Cast<string>().ToDictionary(k => k, k => ((ResourceString)resources[k]).Value);
    }

    /// <summary>
    /// Overrides can load a different dictionary.
    /// </summary>
    protected virtual Uri GetResourceUri()
    {
      return new Uri("Globalization/TranslatedStrings.xaml", UriKind.Relative);
    }
  }
}
