/*
 * A validator that accepts every value, for parameters that need no check.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
  public class AlwaysValidValidator<T> : IInputParameterValidator<T>
  {
    public InputValidationResult Validate(T value)
    {
      return InputValidationResult.Valid();
    }
  }
}
