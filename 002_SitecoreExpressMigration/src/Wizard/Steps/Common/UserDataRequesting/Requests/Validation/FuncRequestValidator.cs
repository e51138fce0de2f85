/*
 * Validates a whole request by running a caller-supplied predicate on it. True returns WPF's
 * shared valid result, and false returns an invalid result carrying the error text. The error text
 * is localized when a visitor reaches this object through AcceptVisitor, so validation after
 * localization reports translated text.
 */
using System;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public class FuncRequestValidator : IRequestValidator, ILocalizableEntity, IRequestVisitorAcceptor
  {
    public FuncRequestValidator(IRequestText errorTextSource, Predicate<IUserDataRequest> isValidPredicate)
    {
      Assert.ArgumentNotNull(errorTextSource, nameof(errorTextSource));
      Assert.ArgumentNotNull(isValidPredicate, nameof(isValidPredicate));

      ErrorTextSource = errorTextSource;
      IsValidPredicate = isValidPredicate;
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
    }

    /// <summary>
    /// The body is empty, so any request passes the compatibility check, null included.
    /// </summary>
    public void AssertRequestIsCompatible(IUserDataRequest request)
    {
    }

    public ValidationResult ValidateRequest(IUserDataRequest request)
    {
      if (IsValidPredicate(request))
      {
        return ValidationResult.ValidResult;
      }

      // GetText is read on each failure, so the message follows the latest Localize call.
      return new ValidationResult(false, this.ErrorTextSource.GetText());
    }

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      this.ErrorTextSource.Localize(localizationService);
    }

    private IRequestText ErrorTextSource { get; }

    private Predicate<IUserDataRequest> IsValidPredicate { get; }
  }
}
