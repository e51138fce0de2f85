/*
 * Connects observables to MutableProperty values and registers callbacks that see a property's
 * current value and each later one.
 */
using System;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class MutablePropertyExtensions
  {
    public static IObservable<TValue> BindToMutableProperty<TValue>(this IObservable<TValue> observable,
      MutableProperty<TValue> mutProperty)
    {
      Assert.ArgumentNotNull(observable, "observable");
      Assert.ArgumentNotNull(mutProperty, "mutProperty");
      // The returned subscription is discarded, and the observable itself is returned for
      // chaining.
      observable.Subscribe(v => mutProperty.Value = v);
      return observable;
    }

    public static IReadOnlyMutableProperty<T> OnValue<T>(this IReadOnlyMutableProperty<T> property,
      Action<T> callback)
    {
      Assert.ArgumentNotNull(property, "property");
      Assert.ArgumentNotNull(callback, "callback");

      property.Changed += (sender, args) => callback(args.NewValue);
      // Runs once right away with the current value, after the handler is attached, so callers
      // need no separate first read.
      callback(property.Value);

      return property;
    }

    public static MutableProperty<T> OnValue<T>(this MutableProperty<T> property, Action<T> callback)
    {
      Assert.ArgumentNotNull(property, "property");
      // Going through the interface selects the read-only overload instead of calling this method
      // again.
      IReadOnlyMutableProperty<T> derived = property;
      OnValue<T>(derived, callback);
      return property;
    }

    public static MutableProperty<T> ToMutableProperty<T>(this IObservable<T> observable)
    {
      var result = new MutableProperty<T>();
      observable.BindToMutableProperty(result);
      return result;
    }
  }
}
