/*
 * Carries the new value of a MutableProperty to Changed handlers.
 */
using System;

namespace Sitecore.ExpressMigration.Common
{
  public class MutablePropertyChangedEventArgs<T> : EventArgs
  {
    public MutablePropertyChangedEventArgs(T newValue)
    {
      this.NewValue = newValue;
    }

    public T NewValue { get; }
  }
}
