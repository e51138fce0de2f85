/*
 * Gives tests request trees and validation without the program's WPF-bound classes.
 * RequestsFakeRequest keeps its mixins by type, creates each one on first request, and walks a
 * visitor through its mixins and then its inner requests. RequestsFakeValidationMixin reports
 * whatever error a test sets, once the request is revalidated.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  /// <summary>
  /// Stands in for the program's requests and validation mixin: those hold WPF types (Visibility,
  /// ValidationResult) that Mono cannot load. Like UserRequestBase and GroupBase it visits its
  /// mixins first, then its inner requests.
  /// </summary>
  internal class RequestsFakeRequest<TValue> : IRequestWithValue<TValue>
  {
    /// <summary>
    /// Mixins are keyed by the type argument they were added under, not by their own class, so a
    /// mixin added as IRequestValidationMixin is found only under that interface.
    /// </summary>
    private readonly Dictionary<Type, object> mixins = new Dictionary<Type, object>();

    public RequestsFakeRequest(TValue value, params IUserDataRequest[] innerRequests)
    {
      this.InitialValue = value;
      // ValueMut starts at the given value and can change, while InitialValue keeps the value the
      // request was built with.
      this.ValueMut = new MutableProperty<TValue>(value);
      this.InnerRequests = innerRequests;
    }

    /// <summary>
    /// There is no behavior and no parent, so inner requests are not told which request holds them.
    /// </summary>
    public RequestBehavior Behavior => null;

    public TValue InitialValue { get; }

    public IEnumerable<IUserDataRequest> InnerRequests { get; }

    public IEnumerable<object> Mixins => this.mixins.Values;

    public IUserDataRequest ParentRequest => null;

    public MutableProperty<TValue> ValueMut { get; }

    IReadOnlyMutableProperty<TValue> IRequestWithValue<TValue>.ValueMut => this.ValueMut;

    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      // The using block leaves the scope even when a mixin or an inner request throws.
      using (visitor.EnterScope())
      {
        foreach (var mixin in this.mixins.Values)
        {
          // Mixins are visited before inner requests, so the walk is depth-first, with each
          // request's mixins ahead of its children.
          visitor.AcceptVisitorIfSupports(mixin);
        }

        foreach (var request in this.InnerRequests)
        {
          request.AcceptVisitor(visitor);
        }
      }
    }

    public T GetExistingMixin<T>() where T : class
    {
      return this.mixins.TryGetValue(typeof(T), out var mixin) ? (T)mixin : null;
    }

    public T GetOrAddMixin<T>(MixinFactory<T> newFactory) where T : class
    {
      // The factory runs only on the first call for a type; later calls ignore their factory and
      // return the stored mixin.
      if (!this.mixins.ContainsKey(typeof(T)))
      {
        this.mixins[typeof(T)] = newFactory(this);
      }

      return (T)this.mixins[typeof(T)];
    }
  }

  /// <summary>
  /// Revalidation sets the error the test gives it.
  /// </summary>
  internal class RequestsFakeValidationMixin : IRequestValidationMixin
  {
    /// <summary>
    /// The error starts as null, which means no error.
    /// </summary>
    private readonly MutableProperty<string> currentError = new MutableProperty<string>();

    public RequestsFakeValidationMixin(IUserDataRequest request)
    {
      this.Request = request;
    }

    public IReadOnlyMutableProperty<string> CurrentError => this.currentError;

    public string ErrorOnValidation { get; set; }

    public IUserDataRequest Request { get; }

    public void AcceptVisitor(IUserRequestVisitor visitor) => visitor.VisitValidationMixin(this);

    /// <summary>
    /// Adding validators is not supported, so any test path that reaches this method fails.
    /// </summary>
    public void AddValidator(IRequestValidator validator) => throw new NotSupportedException();

    public void ResetError() => this.currentError.Value = null;

    /// <summary>
    /// Revalidation copies ErrorOnValidation into CurrentError, so a null ErrorOnValidation reads
    /// as valid after the next validation.
    /// </summary>
    public void ReValidateRequest() => this.currentError.Value = this.ErrorOnValidation;
  }
}
