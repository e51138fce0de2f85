/*
 * Gives a request added validators and a read-only current error property; ResetError clears that
 * error, and ReValidateRequest checks the request again.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public interface IRequestValidationMixin : IRequestMixin
  {
    /// <summary>
    /// Null means no error.
    /// </summary>
    IReadOnlyMutableProperty<string> CurrentError { get; }

    void AddValidator(IRequestValidator validator);

    void ResetError();

    void ReValidateRequest();
  }
}
