/*
 * Code-behind for the migration step view: it loads the XAML markup and then sets the given view
 * model as its DataContext.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
  using System.Diagnostics.CodeAnalysis;
  using Core.Diagnostics;

  /// <summary>
  /// Interaction logic for MigrationStepView.
  /// </summary>
  public partial class MigrationStepView
  {
    public MigrationStepView(MigrationStepViewModel viewModel)
    {
      Assert.ArgumentNotNull(viewModel, nameof(viewModel));
      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
