/*
 * Code-behind for the instance parameters view. It loads the XAML layout and then sets the given
 * view model as data context, so bindings in the layout resolve against it.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  ///   Interaction logic for InstanceParametersStepView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  public partial class InstanceParametersStepView : UserControl
  {
    public InstanceParametersStepView([NotNull] InstanceParametersStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();

      this.DataContext = viewModel;
    }
  }
}
