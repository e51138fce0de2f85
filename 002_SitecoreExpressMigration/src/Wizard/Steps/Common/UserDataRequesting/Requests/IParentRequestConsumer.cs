namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  /// <summary>
  /// A request that takes its parent when a group adds it.
  /// </summary>
  public interface IParentRequestConsumer
  {
    void ConsumeParentRequest(IUserDataRequest parent);
  }
}
