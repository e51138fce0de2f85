using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups
{
  /// <summary>
  /// A group visited as a virtual group and also as a plain group with its children.
  /// </summary>
  public class VirtualGroup : GroupBase
  {
    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitVirtualGroup(this);
      base.AcceptVisitor(visitor, scope);
    }
  }
}
