/*
 * Builds the instance parameters view for a user data request, wrapping the non-null request in
 * its view model. A new view is returned on each call.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;

  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

  public class InstanceParametersStepUIBuilder : IInstanceParametersStepUIBuilder
  {
    [ExcludeFromCodeCoverage]
    public Control BuildUI(IUserDataRequest dataRequest)
    {
      Assert.ArgumentNotNull(dataRequest, nameof(dataRequest));

      return new InstanceParametersStepView(new InstanceParametersStepViewModel(dataRequest));
    }
  }
}
