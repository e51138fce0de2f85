/*
 * Keeps the current validation error of one request as an observable string that is null when
 * valid. Each validator is checked for compatibility with the request as it is added.
 * ReValidateRequest runs all of them unless the request is not meant to be edited, and visitors
 * reach both the mixin and each validator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public class RequestValidationMixin : IRequestValidationMixin
  {
    private readonly MutableProperty<string> currentError = MutableProperty.FromValue<string>(null);
    private readonly List<IRequestValidator> validators = new List<IRequestValidator>();

    public RequestValidationMixin(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Request = request;
    }

    public IReadOnlyMutableProperty<string> CurrentError => currentError;

    public IUserDataRequest Request { get; }

    public IReadOnlyCollection<IRequestValidator> Validators => validators;

    public void AddValidator(IRequestValidator validator)
    {
      Assert.ArgumentNotNull(validator, nameof(validator));

      validator.AssertRequestIsCompatible(Request);
      validators.Add(validator);
    }

    public void ResetError() => currentError.Value = null;

    public void ReValidateRequest()
    {
      // A read-only, hidden or disabled request clears any old error instead of keeping a stale
      // one.
      if (RequestIsNotValidable())
      {
        ResetError();
        return;
      }

      // Every validator runs, so all failures are reported. For example, two validators failing
      // with "A" and "B" give "A" and "B" joined by Environment.NewLine, and none failing gives
      // null.
      var errorMessages = Validators.Select(validator => validator.ValidateRequest(Request))
        .Where(res => !res.IsValid).Select(res => res.ErrorContent).ToArray();

      string errorMessage = null;
      if (errorMessages.Any())
      {
        errorMessage = string.Join(System.Environment.NewLine, errorMessages);
      }

      currentError.Value = errorMessage;
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitValidationMixin(this);
      foreach (var validator in Validators)
      {
        visitor.AcceptVisitorIfSupports(validator);
      }
    }

    private bool RequestIsNotValidable()
    {
      var currentRequest = Request;
      while (currentRequest != null)
      {
        if (currentRequest.Behavior.IsReadOnlyMut.Value)
        {
          return true;
        }

        // Hidden and Collapsed both count as not visible.
        if (currentRequest.Behavior.VisibilityMut.Value != Visibility.Visible)
        {
          return true;
        }

        // Only ancestors are asked whether their children are disabled, so an unchecked
        // ToggleGroupWithLabel still validates itself while its descendants are skipped.
        if (!ReferenceEquals(currentRequest, Request) && (currentRequest as IChildrenRequestsDisabler)?.GetChildrenDisabled() == true)
        {
          return true;
        }

        currentRequest = currentRequest.ParentRequest;
      }

      return false;
    }
  }
}
