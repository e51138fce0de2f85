/*
 * Code-behind for the step's view, which binds the view to the given view model.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  public partial class SpecifyParametersStepView : UserControl
  {
    public SpecifyParametersStepView([NotNull] SpecifyParametersStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();

      this.DataContext = viewModel;
    }
  }
}
