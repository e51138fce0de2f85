/*
 * Keeps the value in a BehaviorSubject, so reads, observers and events share one store. The setter
 * ignores equal values and updates the subject before raising PropertyChanged and Changed, so
 * handlers that read Value see the new one. The static class gives short factory methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Subjects;

namespace Sitecore.ExpressMigration.Common
{
  /// <summary>
  /// A value holder: setting a different value raises <see cref="Changed"/>, PropertyChanged for
  /// Value and pushes it to the observers; a new observer gets the current value first.
  /// </summary>
  public class MutableProperty<T> : IReadOnlyMutableProperty<T>
  {
    /// <summary>
    /// One args instance, reused for every Value change notice.
    /// </summary>
    private static readonly PropertyChangedEventArgs ValueChangedArgs = new PropertyChangedEventArgs(nameof(Value));

    private readonly BehaviorSubject<T> subject;

    public MutableProperty() : this(default(T))
    {
    }

    public MutableProperty(T value)
    {
      this.subject = new BehaviorSubject<T>(value);
    }

    public event EventHandler<MutablePropertyChangedEventArgs<T>> Changed;

    public event PropertyChangedEventHandler PropertyChanged;

    public T Value
    {
      get
      {
        return this.subject.Value;
      }

      set
      {
        // EqualityComparer<T>.Default decides, so an equal value raises nothing; for reference
        // types without an Equals override, only the same reference counts as equal.
        if (EqualityComparer<T>.Default.Equals(this.subject.Value, value))
        {
          return;
        }

        this.subject.OnNext(value);
        this.PropertyChanged?.Invoke(this, ValueChangedArgs);
        this.Changed?.Invoke(this, new MutablePropertyChangedEventArgs<T>(value));
      }
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
      return this.subject.Subscribe(observer);
    }
  }

  public static class MutableProperty
  {
    public static MutableProperty<T> FromValue<T>(T value)
    {
      return new MutableProperty<T>(value);
    }

    public static MutablePropertyWithSource<T> FromSource<T>(Func<T> source)
    {
      return new MutablePropertyWithSource<T>(source);
    }
  }
}
