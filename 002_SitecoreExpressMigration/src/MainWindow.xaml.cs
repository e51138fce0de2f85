/*
 * Main window that takes its view model as DataContext; a null model is rejected before the XAML
 * is loaded.
 */
using Microsoft.Win32;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.UI;

namespace Sitecore.ExpressMigration
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow
  {
    public MainWindow(MainWindowViewModel vm)
    {
      Assert.ArgumentNotNull(vm, nameof(vm));

      InitializeComponent();

      DataContext = vm;
    }
  }
}
