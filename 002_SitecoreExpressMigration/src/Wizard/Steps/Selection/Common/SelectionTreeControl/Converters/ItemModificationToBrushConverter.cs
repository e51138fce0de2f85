/*
 * Maps a selection tree node's modification state to a brush for one-way WPF bindings. Each
 * converter instance builds the three state brushes once and freezes them, which makes them
 * read-only and shareable across bindings and threads. DefaultBrush is settable, for example from
 * XAML, and is returned for every other state.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Converters
{
  public class ItemModificationToBrushConverter : IValueConverter
  {
    public SolidColorBrush DefaultBrush { get; set; }

    private SolidColorBrush DeletedBrush { get; }

    private SolidColorBrush ModifiedBrush { get; }

    private SolidColorBrush NewBrush { get; }

    public ItemModificationToBrushConverter()
    {
      NewBrush = new SolidColorBrush(Color.FromRgb(88, 129, 54)); // Olive green 
      NewBrush.Freeze();

      DeletedBrush = new SolidColorBrush(Color.FromRgb(162, 29, 22)); // Brick red 
      DeletedBrush.Freeze();

      ModifiedBrush = new SolidColorBrush(Color.FromRgb(141, 97, 42)); // Dark goldenrod
      ModifiedBrush.Freeze();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Assert.ArgumentNotNull(value, nameof(value));

      var mod = (SelectionTreeNodeModification) value;

      switch (mod)
      {
        case SelectionTreeNodeModification.Modified:
          return ModifiedBrush;
        case SelectionTreeNodeModification.New:
          return NewBrush;
        case SelectionTreeNodeModification.Deleted:
          return DeletedBrush;
      }

      // If DefaultBrush was never set, this returns null and the bound property gets no brush.
      return DefaultBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
