/*
 * Holds a non-null user data request for the basic parameters view, which uses this object as its
 * data context; it adds no behaviour of its own.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.BasicParameters
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

  public class BasicParametersStepViewModel
  {
    public IUserDataRequest DataRequest { get; }

    public BasicParametersStepViewModel(IUserDataRequest dataRequest)
    {
      Assert.ArgumentNotNull(dataRequest, nameof(dataRequest));

      this.DataRequest = dataRequest;
    }
  }
}
