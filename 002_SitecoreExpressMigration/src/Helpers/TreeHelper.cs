/*
 * Depth-first search of the WPF visual tree for the first element of type T with a given Name.
 * Returns null for a null parent or when nothing matches.
 */
using System.Windows;
using System.Windows.Media;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class TreeHelper
  {
    public static T FindChildByName<T>(DependencyObject parent, string childName)
       where T : FrameworkElement
    {
      if (parent == null)
      {
        return null;
      }

      int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < childrenCount; i++)
      {
        var child = VisualTreeHelper.GetChild(parent, i);

        T childFrameworkType = child as T;
        if (childFrameworkType != null && childFrameworkType.Name == childName)
        {
          return childFrameworkType;
        }

        // Each child is checked before its descendants, and an earlier sibling's whole subtree is
        // searched before later siblings.
        T childOfChild = FindChildByName<T>(child, childName);
        if (childOfChild != null)
        {
          return childOfChild;
        }
      }

      return null;
    }
  }
}
