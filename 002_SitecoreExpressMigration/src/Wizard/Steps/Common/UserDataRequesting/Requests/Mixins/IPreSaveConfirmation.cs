using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public interface IPreSaveConfirmation : ILocalizableEntity, IRequestVisitorAcceptor
  {
    /// <summary>
    /// Null when the request needs no confirmation.
    /// </summary>
    string GetConfirmationMessage(IUserDataRequest request);
  }
}
