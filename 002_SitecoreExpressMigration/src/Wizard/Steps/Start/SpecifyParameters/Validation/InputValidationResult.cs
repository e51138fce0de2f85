/*
 * The outcome of validating one input: a validity flag plus a message that must be non-null and is
 * empty when the input is valid.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
  public class InputValidationResult
  {
    [NotNull]
    public string ErrorMessage { get; }
    public bool IsValid { get; }

    public InputValidationResult(bool isValid, [NotNull]string errorMsg)
    {
      Assert.ArgumentNotNull(errorMsg, nameof(errorMsg));

      IsValid = isValid;
      ErrorMessage = errorMsg;
    }

    public static InputValidationResult Error([NotNull]string errorMsg)
    {
      return new InputValidationResult(false, errorMsg);
    }

    public static InputValidationResult Valid()
    {
      // Valid results carry an empty message, so ErrorMessage only means something when IsValid is
      // false.
      return new InputValidationResult(true, string.Empty);
    }
  }
}
