/*
 * The two outcomes a validation can have: valid or invalid.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public enum ValidationStatus
  {
    Valid,
    Invalid
  }
}
