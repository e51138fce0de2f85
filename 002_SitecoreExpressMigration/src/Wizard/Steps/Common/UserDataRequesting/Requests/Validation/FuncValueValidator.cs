/*
 * Uses the same predicate-and-error-text scheme as the request-level validator, but the predicate
 * receives a typed value through the ValidateValue override rather than the whole request. Being
 * visited as a localizable entity lets a localize visitor translate the error text before
 * validation shows it.
 */
using System;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public class FuncValueValidator<TValue> : ValueRequestValidatorBase<TValue>, ILocalizableEntity, IRequestVisitorAcceptor
  {
    public FuncValueValidator(
      IRequestText errorTextSource,
      Predicate<TValue> isValidPredicate)
    {
      Assert.ArgumentNotNull(errorTextSource, nameof(errorTextSource));
      Assert.ArgumentNotNull(isValidPredicate, nameof(isValidPredicate));

      ErrorTextSource = errorTextSource;
      IsValidPredicate = isValidPredicate;
    }

    /// <summary>
    /// Unlike the request-level version this member is public, so it can be called directly as well
    /// as through the interface.
    /// </summary>
    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
    }

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      this.ErrorTextSource.Localize(localizationService);
    }

    protected override ValidationResult ValidateValue(TValue value)
    {
      if (IsValidPredicate(value))
      {
        return ValidationResult.ValidResult;
      }

      return new ValidationResult(false, this.ErrorTextSource.GetText());
    }

    private IRequestText ErrorTextSource { get; }

    private Predicate<TValue> IsValidPredicate { get; }
  }
}
