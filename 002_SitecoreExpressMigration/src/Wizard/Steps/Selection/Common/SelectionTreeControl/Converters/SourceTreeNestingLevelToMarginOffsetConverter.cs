/*
 * Converts a tree node's nesting level into a left margin, so deeper nodes are indented further.
 * It works one-way only, and OffsetFactor can be overridden from XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Converters
{
  public class SourceTreeNestingLevelToMarginOffsetConverter : IValueConverter
  {
    public double OffsetFactor { get; set; }

    public SourceTreeNestingLevelToMarginOffsetConverter()
    {
      OffsetFactor = 20d;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Assert.ArgumentNotNull(value, nameof(value));

      var nestingLevel = (int) value;

      // Only the left edge grows. With the default factor of 20, level 3 gives a left margin of 60
      // and level 0 gives no indent.
      return new Thickness(OffsetFactor * nestingLevel, 0, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
