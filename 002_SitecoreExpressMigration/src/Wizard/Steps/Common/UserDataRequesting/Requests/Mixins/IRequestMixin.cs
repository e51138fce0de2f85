using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  /// <summary>
  /// An extra role added to one request; visitors reach it before the request itself.
  /// </summary>
  public interface IRequestMixin : IRequestVisitorAcceptor
  {
    IUserDataRequest Request { get; }
  }
}
