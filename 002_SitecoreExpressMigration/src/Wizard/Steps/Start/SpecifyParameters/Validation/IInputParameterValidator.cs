/*
 * Validates a value of type T and never returns a null result. T is contravariant, so a validator
 * for a base type also serves derived types.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
    public interface IInputParameterValidator<in T>
    {
        [NotNull]
        InputValidationResult Validate(T value);
    }
}
