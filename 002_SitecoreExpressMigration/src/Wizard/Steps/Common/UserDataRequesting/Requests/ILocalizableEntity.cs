using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  /// <summary>
  /// Anything holding texts to translate; the localize visitor calls it.
  /// </summary>
  public interface ILocalizableEntity
  {
    void Localize(ILocalizationService localizationService);
  }
}
