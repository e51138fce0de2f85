/*
 * Creates the step's WPF control by wrapping the given root request in a view model and passing
 * that view model to a new view.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;
  using Common.UserDataRequesting.Requests;

  public class ModuleParametersStepUIBuilder : IModuleParametersStepUIBuilder
  {
    [ExcludeFromCodeCoverage]
    public Control BuildUI(IUserDataRequest rootRequest)
    {
      return new ModuleParametersStepView(new ModuleParametersStepViewModel(rootRequest));
    }
  }
}
