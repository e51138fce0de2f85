/*
 * Code-behind for the step's view: it rejects a null view model, loads the XAML components and
 * then sets the view model as DataContext.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using Core.Diagnostics;

  [ExcludeFromCodeCoverage]
  public partial class ModuleParametersStepView : UserControl
  {
    public ModuleParametersStepView(ModuleParametersStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, "viewModel");

      this.InitializeComponent();

      this.DataContext = viewModel;
    }
  }
}
