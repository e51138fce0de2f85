using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Common
{
  /// <summary>
  /// A property whose value is read from the source when created and again on each
  /// <see cref="UpdateValue"/>.
  /// </summary>
  public class MutablePropertyWithSource<T> : MutableProperty<T>
  {
    public MutablePropertyWithSource(Func<T> source) : base(source())
    {
      Assert.ArgumentNotNull(source, nameof(source));
      this.Source = source;
    }

    private Func<T> Source { get; }

    public void UpdateValue()
    {
      this.Value = this.Source();
    }
  }
}
