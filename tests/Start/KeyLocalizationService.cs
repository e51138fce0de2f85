namespace Sitecore.ExpressMigration.Tests.Start
{
  using System.Collections.Generic;
  using Sitecore.ExpressMigration.Core.Globalization;

  /// <summary>
  /// Stands in for the program's localization service, which reads its strings through WPF: a key translates to
  /// itself.
  /// </summary>
  public class KeyLocalizationService : ILocalizationService
  {
    public ILocalizationService CreateScopedService(ITranslationsReader translationsReader)
    {
      return this;
    }

    public bool TryTranslateByKey(string key, out string result)
    {
      result = key;
      return true;
    }

    public string TranslateByKey(string key)
    {
      return key;
    }
  }
}
