namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters
{
  using Common.UserDataRequesting.Requests;
  using Core.Diagnostics;

  /// <summary>
  /// Holds all UI state and logic.
  /// It is designed to be managed by WPF without code-behind logic.
  /// </summary>
  public class ModuleParametersStepViewModel
  {
    /// <summary>
    /// The root request given to the view. It is set once in the constructor and is never null.
    /// </summary>
    public IUserDataRequest DataRequest
    {
      get;
    }

    public ModuleParametersStepViewModel(IUserDataRequest dataRequest)
    {
      Assert.ArgumentNotNull(dataRequest, "dataRequest");

      this.DataRequest = dataRequest;
    }
  }
}
