using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  /// <summary>
  /// A text shown in the request tree, made by <see cref="RequestText"/>.
  /// </summary>
  public interface IRequestText
  {
    string GetText();

    void Localize(ILocalizationService localizationService);
  }
}
