/*
 * Reads a value-type dependency property and returns default(T), such as false for bool, when the
 * stored value is null, instead of failing on the unboxing cast.
 */
using System.Windows;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class DependencyObjectExtensions
  {
    public static T GetValueSafe<T>(this DependencyObject obj, DependencyProperty property)
      where T : struct
    {
      Assert.ArgumentNotNull(obj, "obj");
      Assert.ArgumentNotNull(property, "property");
      var value = obj.GetValue(property);
      if (value == null)
      {
        return default(T);
      }

      return (T)value;
    }
  }
}
