/*
 * Code-behind that loads the population step's markup and binds it to the view model it receives.
 * A null model is refused before InitializeComponent runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
  [ExcludeFromCodeCoverage]
  public partial class PopulationStepView : UserControl
  {
    public PopulationStepView(PopulationStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));

      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
