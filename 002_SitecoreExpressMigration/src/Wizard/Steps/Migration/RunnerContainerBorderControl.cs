/*
 * A Border with a bindable IsLogExpanded flag, registered as a WPF dependency property with a
 * default of false so that bindings, styles and triggers can read or set it.
 */
using System.Windows;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
  public class RunnerContainerBorderControl : Border
  {
    public static readonly DependencyProperty IsLogExpandedProperty =
      DependencyProperty.Register(nameof(IsLogExpanded), typeof(bool), typeof(RunnerContainerBorderControl), new PropertyMetadata(false));

    public bool IsLogExpanded
    {
      get => this.GetValueSafe<bool>(RunnerContainerBorderControl.IsLogExpandedProperty);

      set => this.SetValue(RunnerContainerBorderControl.IsLogExpandedProperty, value);
    }
  }
}
