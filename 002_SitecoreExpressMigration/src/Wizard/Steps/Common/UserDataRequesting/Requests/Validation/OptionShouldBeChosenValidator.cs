/*
 * Marks an option request invalid while its current value equals the default for its option type,
 * which is how an option request represents no choice. The error message starts as the raw
 * localization key and is replaced by the translation when a visitor localizes this object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public class OptionShouldBeChosenValidator : IRequestValidator, ILocalizableEntity, IRequestVisitorAcceptor
  {
    private const string LocalizationKey = "Wizard_UserDataRequesting_Validators_SelectAnyOption";

    public void AssertRequestIsCompatible(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      Type requestType = request.GetType();

      // Only a closed OptionRequest<T> passes; a non-generic subclass fails because its own type
      // is not generic.
      Assert.IsTrue(
        requestType.IsGenericType &&
          requestType.GetGenericTypeDefinition() == typeof(OptionRequest<>),
        "Request should be of OptionRequest type.");
    }

    public ValidationResult ValidateRequest(IUserDataRequest request)
    {
      // The dynamic cast lets the runtime infer TOption from the request's actual type; a request
      // that is not an OptionRequest makes the runtime binder throw.
      return ValidateValueRequest((dynamic)request);
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
    }

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.LocalizedErrorText =
        localizationService.TranslateByKey(LocalizationKey);
    }

    private ValidationResult ValidateValueRequest<TOption>(
      OptionRequest<TOption> request)
    {
      // For OptionRequest<int>, a value of 0 counts as unchosen just as null does for
      // reference-type options.
      if
        (EqualityComparer<TOption>.Default.Equals(
          request.ValueMut.Value,
          default(TOption)))
      {
        return new ValidationResult(false, this.LocalizedErrorText);
      }
      else
      {
        return ValidationResult.ValidResult;
      }
    }

    private string LocalizedErrorText { get; set; } = LocalizationKey;
  }
}
