using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public interface IRequestValidator
  {
    /// <summary>
    /// Fails when the validator cannot check this kind of request.
    /// </summary>
    void AssertRequestIsCompatible(IUserDataRequest request);

    ValidationResult ValidateRequest(IUserDataRequest request);
  }
}
