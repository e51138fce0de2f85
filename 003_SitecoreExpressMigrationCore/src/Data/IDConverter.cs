/*
 * Lets TypeConverter-based code, such as configuration binding, build an ID from a string. Strings
 * go straight to the ID constructor, and any other source type is left to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// Turns configuration text such as "{00000000-0000-0000-0000-000000000000}" into an <see cref="ID"/>.
  /// </summary>
  public class IDConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // The as cast yields null for a non-string, so only strings reach the ID constructor; a null
      // value also falls through to the base.
      var text = value as string;
      if (text != null)
      {
        return new ID(text);
      }

      return base.ConvertFrom(context, culture, value);
    }
  }
}
