/*
 * Holds a non-null user data request for the instance parameters view, which uses this object as
 * its data context; it adds no behaviour of its own.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

  public class InstanceParametersStepViewModel
  {
    public IUserDataRequest DataRequest { get; }

    public InstanceParametersStepViewModel(IUserDataRequest dataRequest)
    {
      Assert.ArgumentNotNull(dataRequest, nameof(dataRequest));

      this.DataRequest = dataRequest;
    }
  }
}
