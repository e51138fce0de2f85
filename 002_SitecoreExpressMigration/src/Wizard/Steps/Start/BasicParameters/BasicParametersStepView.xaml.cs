/*
 * Code-behind for the basic parameters view. It loads the XAML layout and then sets the given view
 * model as data context, so bindings in the layout resolve against the view model.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.BasicParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;

  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  ///   Interaction logic for BasicParametersStepView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  public partial class BasicParametersStepView : UserControl
  {
    #region Constructors and Destructors

    public BasicParametersStepView([NotNull] BasicParametersStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();

      this.DataContext = viewModel;
    }

    #endregion
  }
}
