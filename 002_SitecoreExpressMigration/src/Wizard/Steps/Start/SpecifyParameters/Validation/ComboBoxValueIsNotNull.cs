/*
 * Validator for a combo box selection: a null value returns a localized error asking the user to
 * select an option, and any non-null value is valid. The parameterless constructor takes the
 * localization service from ServiceLocator.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
  public class ComboBoxValueIsNotNull : IInputParameterValidator<object>
  {
    public ComboBoxValueIsNotNull() :
      this(ServiceLocator.LocalizationService)
    {
    }

    public ComboBoxValueIsNotNull([NotNull] ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.LocalizationService = localizationService;
    }

    [NotNull]
    private ILocalizationService LocalizationService { get; }

    public InputValidationResult Validate(object value)
    {
      if (value == null)
      {
        return InputValidationResult.Error(this.LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_AnyOptionShouldBeSelected"));
      }

      return InputValidationResult.Valid();
    }
  }
}
