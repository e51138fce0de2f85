/*
 * Fluent helpers used to build and query user data requests. Most of them check their arguments,
 * attach something to the request and return that same request so calls can be chained. What they
 * attach can be a save action, a validator, a confirmation, or a binding on its behavior or value.
 * Save actions, confirmations and validators go into the request's predefined mixins. The
 * is-modified override lives in its own mixin, which may be added only once per request.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public static class RequestExtensions
  {
    /// <summary>
    /// Reads the value currently held in ValueMut; the IsChecked overloads below do the same for
    /// the two boolean request types.
    /// </summary>
    public static TValue GetValue<TValue>(this IRequestWithValue<TValue> request)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      return request.ValueMut.Value;
    }

    public static bool IsChecked(this BoolRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      return request.ValueMut.Value;
    }

    public static bool IsChecked(this ToggleGroupWithLabel request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      return request.ValueMut.Value;
    }

    /// <summary>
    /// Uses the type's default equality, so after a user types "abc" over an initial "abc" and
    /// reverts nothing, the result is false.
    /// </summary>
    public static bool IsModified<TValue>(this IRequestWithValue<TValue> request)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      return !EqualityComparer<TValue>.Default.Equals(request.InitialValue, request.ValueMut.Value);
    }

    /// <summary>
    /// Uses the Normal queue.
    /// </summary>
    public static TReq OnSave<TReq>(this TReq request, Action<IUserDataRequest> saveAction) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(saveAction, nameof(saveAction));

      OnSave(request, RequestSaveActionQueue.Normal, saveAction);
      return request;
    }

    public static TReq OnSave<TReq>(
      this TReq request,
      RequestSaveActionQueue queue,
      Action<IUserDataRequest> saveAction) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(saveAction, nameof(saveAction));

      // Each call appends a new entry to the save action list; repeated actions are not detected.
      request.PredefinedMixins().SaveActionMixin.SaveActions.Add(new RequestSaveAction(queue, saveAction));
      return request;
    }

    public static TReq OnValueChanged<TReq, TValue>(this TReq request, Action<TValue> action)
      where TReq : IRequestWithValue<TValue>
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(action, nameof(action));

      // Registers the action on the value property and returns without calling it.
      request.ValueMut.OnValue(action);
      return request;
    }

    public static TReq SaveValueTo<TReq, TValue>(
      this TReq request,
      Action<TValue> assignAction) where TReq : IRequestWithValue<TValue>
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(assignAction, nameof(assignAction));

      // The value is read when the save action runs, not now, so what gets assigned is whatever
      // the request holds at save time.
      request.OnSave(_ => assignAction(request.GetValue()));
      return request;
    }

    /// <summary>
    /// Lets the value type be inferred from an untyped lambda; the chain goes on with the request
    /// interface.
    /// </summary>
    public static IRequestWithValue<TValue> SaveValueTo<TValue>(this IRequestWithValue<TValue> request, Action<TValue> assignAction)
    {
      return request.SaveValueTo<IRequestWithValue<TValue>, TValue>(assignAction);
    }

    /// <summary>
    /// C# cannot infer TValue from a constraint, so this overload lets a BoolRequest chain use an
    /// untyped lambda and still return BoolRequest.
    /// </summary>
    public static BoolRequest SaveValueTo(this BoolRequest request, Action<bool> assignAction)
    {
      return request.SaveValueTo<BoolRequest, bool>(assignAction);
    }

    /// <summary>
    /// Captures the request into a variable in the middle of a fluent chain and passes it on
    /// unchanged.
    /// </summary>
    public static TReq ToVar<TReq>(this TReq request, out TReq var) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      var = request;
      return request;
    }

    public static TReq ToVar<TReq>(this TReq request, Action<TReq> storeAction) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(storeAction, nameof(storeAction));

      storeAction(request);
      return request;
    }

    /// <summary>
    /// Maps true to Visible and false to hideBehavior; with Hidden instead of the default
    /// Collapsed, a hidden request keeps its layout space.
    /// </summary>
    public static TReq WithBehaviorIsVisible<TReq>(
      this TReq request,
      IObservable<bool> isVisible,
      Visibility hideBehavior = Visibility.Collapsed) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(isVisible, nameof(isVisible));

      request.WithBehaviorVisibility(isVisible.Select(visible => visible ? Visibility.Visible : hideBehavior));
      return request;
    }

    /// <summary>
    /// The plain-value overloads set the behavior once; the observable overloads bind the property
    /// to the stream through BindToMutableProperty.
    /// </summary>
    public static TReq WithBehaviorReadOnly<TReq>(this TReq request, bool isReadOnly) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));

      request.Behavior.IsReadOnlyMut.Value = isReadOnly;
      return request;
    }

    public static TReq WithBehaviorReadOnly<TReq>(this TReq request, IObservable<bool> isReadOnly)
      where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(isReadOnly, nameof(isReadOnly));

      isReadOnly.BindToMutableProperty(request.Behavior.IsReadOnlyMut);
      return request;
    }

    public static TReq WithBehaviorVisibility<TReq>(this TReq request, IObservable<Visibility> visibility)
      where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(visibility, nameof(visibility));

      visibility.BindToMutableProperty(request.Behavior.VisibilityMut);
      return request;
    }

    public static TReq WithBehaviorVisibility<TReq>(this TReq request, Visibility visibility)
      where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));

      request.Behavior.VisibilityMut.Value = visibility;
      return request;
    }

    /// <summary>
    /// Adds the inner requests in array order; an empty array leaves the group unchanged.
    /// </summary>
    public static TReq WithInner<TReq>(this TReq request, params IUserDataRequest[] innerRequests)
      where TReq : GroupBase
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(innerRequests, nameof(innerRequests));

      foreach (var innerRequest in innerRequests)
      {
        request.Add(innerRequest);
      }

      return request;
    }

    public static TReq WithIsModifiedOverride<TReq>(
      this TReq request,
      Func<IUserDataRequest, bool?> predicate) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(predicate, nameof(predicate));

      // A second override is rejected here, because GetOrAddMixin alone would keep the first
      // predicate and silently drop the new one.
      var mixin = request.GetExistingMixin<IRequestIsModifiedOverrideMixin>();
      Assert.IsTrue(mixin == null, "Evaluator is already present for request. Evaluator could be assigned once only.");

      // When the mixin reports null, CheckIsModifiedVisitor keeps the normal value check; true or
      // false decides the answer and skips the request's own visit.
      request.GetOrAddMixin<IRequestIsModifiedOverrideMixin>(r => new RequestIsModifiedOverrideMixin(r, predicate));

      return request;
    }

    public static TReq WithPreSaveConfirmation<TReq>(
      this TReq request,
      IPreSaveConfirmation confirmation) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(confirmation, nameof(confirmation));

      // Confirmations are appended, so one request can carry several.
      request.PredefinedMixins().PreSaveConfirmationMixin.Confirmations.Add(confirmation);
      return request;
    }

    /// <summary>
    /// Takes the error text first and tests the whole request; WithValueValidation takes the
    /// predicate first and tests only the value.
    /// </summary>
    public static TReq WithValidation<TReq>(
      this TReq request,
      IRequestText errorSource,
      Predicate<IUserDataRequest> isValidCondition) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(isValidCondition, nameof(isValidCondition));
      Assert.ArgumentNotNull(errorSource, nameof(errorSource));

      return request.WithValidator(new FuncRequestValidator(errorSource, isValidCondition));
    }

    public static TReq WithValidator<TReq>(
      this TReq request,
      IRequestValidator validator) where TReq : IUserDataRequest
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(validator, nameof(validator));

      // Every validation helper ends here, so all validators of a request share its single
      // validation mixin.
      request.PredefinedMixins().ValidationMixin.AddValidator(validator);
      return request;
    }

    public static TReq WithValueValidation<TReq, TValue>(
      this TReq request,
      Predicate<TValue> isValidCondition,
      IRequestText errorSource) where TReq : IRequestWithValue<TValue>
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(isValidCondition, nameof(isValidCondition));
      Assert.ArgumentNotNull(errorSource, nameof(errorSource));

      return request.WithValidator(new FuncValueValidator<TValue>(errorSource, isValidCondition));
    }
  }
}
