/*
 * Code-behind for the file-selection view: it loads the XAML markup, then binds the given view
 * model as data context.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public partial class SelectFilesView : UserControl
  {
    public SelectFilesView(SelectFilesViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();

      this.DataContext = viewModel;
    }
  }
}
