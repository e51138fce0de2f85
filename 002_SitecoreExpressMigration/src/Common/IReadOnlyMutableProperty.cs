using System;
using System.ComponentModel;

namespace Sitecore.ExpressMigration.Common
{
  /// <summary>
  /// A value that can be read, observed (the current value first, then every change) and bound to
  /// from XAML through <see cref="Value"/>.
  /// </summary>
  public interface IReadOnlyMutableProperty<T> : IObservable<T>, INotifyPropertyChanged
  {
    T Value { get; }

    event EventHandler<MutablePropertyChangedEventArgs<T>> Changed;
  }
}
