/*
 * Code-behind that loads the summary markup and binds it to the given view model, refusing null.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  public partial class SummaryStepView : UserControl
  {
    public SummaryStepView(SummaryStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
