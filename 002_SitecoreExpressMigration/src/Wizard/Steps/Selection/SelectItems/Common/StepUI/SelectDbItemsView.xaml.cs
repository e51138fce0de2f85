/*
 * Code-behind for the database item view: it loads the XAML markup and then sets the given view
 * model as data context.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common.StepUI
{
  public partial class SelectDbItemsView : UserControl
  {
    public SelectDbItemsView(SelectDbItemsViewModel context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      this.InitializeComponent();

      this.DataContext = context;
    }
  }
}
