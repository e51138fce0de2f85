/*
 * Validation rule for a BindingGroup. It takes the validation mixin from the group's first item
 * that is an IRequestMixinSource, and reports that mixin's current error string as an invalid
 * result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    public class ReadErrorFromValidationMixinRule : ValidationRule
    {
        [ExcludeFromCodeCoverage]
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var bindingGroup = value as System.Windows.Data.BindingGroup;

            // If there is no binding group, no mixin source or no existing mixin, the chain yields
            // null and the rule reports valid.
            var validationMixin = bindingGroup?.Items.OfType<IRequestMixinSource>().FirstOrDefault()
                ?.GetExistingMixin<IRequestValidationMixin>();

            string error = validationMixin?.CurrentError.Value;
            if (error != null)
            {
                return new ValidationResult(isValid: false, errorContent: error);
            }

            return ValidationResult.ValidResult;
        }
    }
}
