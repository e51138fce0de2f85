/*
 * Reports whether code runs in a XAML designer by asking a throwaway DependencyObject.
 */
using System.ComponentModel;
using System.Windows;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class ModeHelper
  {
    public static bool IsDesignMode()
    {
      var obj = new DependencyObject();
      return DesignerProperties.GetIsInDesignMode(obj);
    }
  }
}
