/*
 * Base for validators that check the value held by an IRequestWithValue request rather than the
 * request itself.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public abstract class ValueRequestValidatorBase<TValue> : IRequestValidator
  {
    #region IRequestValidator Members

    public void AssertRequestIsCompatible(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      Assert.IsTrue(request is IRequestWithValue<TValue>,
        r => $"Request type is incompatible. Actual request type: '{r.GetType().FullName}'.", request);
    }

    public ValidationResult ValidateRequest(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      // The dynamic cast picks the overload by the request's runtime type, so a request
      // implementing IRequestWithValue<TValue> reaches the protected overload and then
      // ValidateValue. AssertRequestIsCompatible, called when a validator is added to
      // RequestValidationMixin, checks for that interface.
      return ValidateRequest((dynamic) request);
    }

    #endregion

    protected virtual ValidationResult ValidateRequest(IRequestWithValue<TValue> request) => ValidateValue(request.ValueMut.Value);

    protected abstract ValidationResult ValidateValue(TValue value);
  }
}
