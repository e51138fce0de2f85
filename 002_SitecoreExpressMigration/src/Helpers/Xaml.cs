/*
 * Attached boolean properties that let XAML hide, collapse or disable an element. Their change
 * callbacks write to or clear the element's own Visibility or IsEnabled value. Registered names
 * drop the Property suffix, so IsHiddenProperty appears in XAML as IsHidden. Callbacks run only
 * when a value changes, so the defaults never touch the element.
 */
using System.Windows;

namespace Sitecore.ExpressMigration.Helpers
{
  public static class Xaml
  {
    /// <summary>
    /// Defaults to false. True sets Visibility.Hidden, and false clears the local Visibility again.
    /// </summary>
    public static readonly DependencyProperty IsHiddenProperty =
      DependencyProperty.RegisterAttached(nameof(Xaml.IsHiddenProperty).Replace("Property", ""), typeof(bool), typeof(Xaml),
        new PropertyMetadata(false, (d, e) => OnChanged(d, e, Visibility.Hidden)));

    /// <summary>
    /// Like IsHidden, but uses Visibility.Collapsed, which also frees layout space.
    /// </summary>
    public static readonly DependencyProperty IsCollapsedProperty =
      DependencyProperty.RegisterAttached(nameof(Xaml.IsCollapsedProperty).Replace("Property", ""), typeof (bool), typeof (Xaml),
        new PropertyMetadata(false, (d, e) => OnChanged(d, e, Visibility.Collapsed)));

    /// <summary>
    /// Inverted form that defaults to true. False sets Visibility.Hidden, and true clears it.
    /// </summary>
    public static readonly DependencyProperty IsNotHiddenProperty =
      DependencyProperty.RegisterAttached(nameof(Xaml.IsNotHiddenProperty).Replace("Property", ""), typeof(bool), typeof(Xaml),
        new PropertyMetadata(true, (d, e) => OnChangedInverted(d, e, Visibility.Hidden)));

    /// <summary>
    /// Inverted counterpart of IsCollapsed.
    /// </summary>
    public static readonly DependencyProperty IsNotCollapsedProperty =
      DependencyProperty.RegisterAttached(nameof(Xaml.IsNotCollapsedProperty).Replace("Property", ""), typeof(bool),
        typeof(Xaml), new PropertyMetadata(true, (d, e) => OnChangedInverted(d, e, Visibility.Collapsed)));

    /// <summary>
    /// Sets IsEnabled locally to the opposite value. Unlike the visibility properties, false writes
    /// IsEnabled true rather than clearing it.
    /// </summary>
    public static readonly DependencyProperty IsDisabledProperty =
      DependencyProperty.RegisterAttached(nameof(Xaml.IsDisabledProperty).Replace("Property", ""), typeof (bool), typeof (Xaml),
        new PropertyMetadata(
          false,
          (d, e) => d.SetValue(UIElement.IsEnabledProperty, !(bool) e.NewValue)));

    public static bool GetIsCollapsed(DependencyObject element)
    {
      return element.GetValueSafe<bool>(IsCollapsedProperty);
    }

    public static bool GetIsDisabled(DependencyObject element)
    {
      return element.GetValueSafe<bool>(IsDisabledProperty);
    }

    public static bool GetIsHidden(DependencyObject element)
    {
      return element.GetValueSafe<bool>(IsHiddenProperty);
    }

    public static bool GetIsNotCollapsed(DependencyObject element)
    {
      return element.GetValueSafe<bool>(IsNotCollapsedProperty);
    }

    public static bool GetIsNotHidden(DependencyObject element)
    {
      return element.GetValueSafe<bool>(IsNotHiddenProperty);
    }

    public static void SetIsCollapsed(DependencyObject element, bool value)
    {
      element.SetValue(IsCollapsedProperty, value);
    }

    public static void SetIsDisabled(DependencyObject element, bool value)
    {
      element.SetValue(IsDisabledProperty, value);
    }

    public static void SetIsHidden(DependencyObject element, bool value)
    {
      element.SetValue(IsHiddenProperty, value);
    }

    public static void SetIsNotCollapsed(DependencyObject element, bool value)
    {
      element.SetValue(IsNotCollapsedProperty, value);
    }

    public static void SetIsNotHidden(DependencyObject element, bool value)
    {
      element.SetValue(IsNotHiddenProperty, value);
    }

    /// <summary>
    /// Clearing instead of setting Visible lets styles or triggers decide Visibility again.
    /// </summary>
    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e, Visibility visibility)
    {
      var newValue = (bool)e.NewValue;
      if (newValue)
      {
        // All these properties share the one local Visibility value. On a given element the latest
        // change wins, and a clear undoes what another property set.
        d.SetValue(UIElement.VisibilityProperty, visibility);
      }
      else
      {
        d.ClearValue(UIElement.VisibilityProperty);
      }
    }

    /// <summary>
    /// Mirror of OnChanged: true clears Visibility, and false applies the given state.
    /// </summary>
    private static void OnChangedInverted(DependencyObject d, DependencyPropertyChangedEventArgs e, Visibility visibility)
    {
      var newValue = (bool)e.NewValue;
      if (newValue)
      {
        d.ClearValue(UIElement.VisibilityProperty);
      }
      else
      {
        d.SetValue(UIElement.VisibilityProperty, visibility);
      }
    }
  }
}
