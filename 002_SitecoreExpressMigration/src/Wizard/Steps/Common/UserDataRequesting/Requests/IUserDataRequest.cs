using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  /// <summary>
  /// A node of the request tree shown to the user: it carries its UI behavior, its parent (null for
  /// the root), its mixins, and accepts visitors.
  /// </summary>
  public interface IUserDataRequest : IRequestMixinSource, IRequestVisitorAcceptor
  {
    RequestBehavior Behavior { get; }

    IUserDataRequest ParentRequest { get; }
  }
}
