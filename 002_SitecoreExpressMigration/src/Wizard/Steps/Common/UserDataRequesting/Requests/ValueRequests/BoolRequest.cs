/*
 * A yes/no request whose visitor hook calls VisitBoolRequest first and then the shared
 * value-request callbacks.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests
{
  public class BoolRequest : RequestWithValueBase<bool>
  {
    public BoolRequest(IRequestText caption, bool initialValue) : base(caption, initialValue)
    {
    }

    protected override void AcceptVisitor(
      IUserRequestVisitor visitor,
      IRequestVisitorScope scope)
    {
      visitor.VisitBoolRequest(this);
      // Calling base keeps the generic callbacks firing after the type-specific one.
      base.AcceptVisitor(visitor, scope);
    }
  }
}
