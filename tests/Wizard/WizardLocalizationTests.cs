/*
 * Tests the program's localization service over plain dictionaries. A missing key makes
 * TranslateByKey throw and makes TryTranslateByKey return false with the key itself as the result.
 * A scoped service layers a reader's translations over its parent's without changing the parent.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Globalization;
using Xunit;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  /// <summary>
  /// The program's localization service over given translations: its public constructor reads the
  /// WPF resource dictionary, which Mono can't load, so the protected one is used.
  /// </summary>
  public class WizardLocalizationTests
  {
    private static ILocalizationService Create(Dictionary<string, string> translations) => new ServiceOverTranslations(translations);

    [Fact]
    public void MissingKey_TranslateThrows_TryTranslateGivesTheKey()
    {
      var service = Create(new Dictionary<string, string>());

      Assert.Throws<InvalidOperationException>(() => service.TranslateByKey("Missing"));
      Assert.False(service.TryTranslateByKey("Missing", out var result));
      Assert.Equal("Missing", result);
    }

    [Fact]
    public void ScopedService_ReadersTranslationsWin_ParentKeepsItsOwn()
    {
      var parent = Create(new Dictionary<string, string> { ["Shared"] = "parent", ["Parent"] = "p" });

      var scoped = parent.CreateScopedService(new WizardFakes.Translations(new Dictionary<string, string> { ["Shared"] = "module", ["Module"] = "m" }));

      // A key found in both places takes the reader's value in the scoped service.
      Assert.Equal("module", scoped.TranslateByKey("Shared"));
      Assert.Equal("p", scoped.TranslateByKey("Parent"));
      Assert.Equal("m", scoped.TranslateByKey("Module"));
      Assert.Equal("parent", parent.TranslateByKey("Shared"));
      // The parent never gains keys that only the scoped reader supplies.
      Assert.False(parent.TryTranslateByKey("Module", out _));
    }

    private class ServiceOverTranslations : XamlDictionaryBasedLocalizationService
    {
      /// <summary>
      /// Passes the dictionary to the protected base constructor, which is the only reason this
      /// subclass exists.
      /// </summary>
      public ServiceOverTranslations(Dictionary<string, string> translations) : base(translations)
      {
      }
    }
  }
}
