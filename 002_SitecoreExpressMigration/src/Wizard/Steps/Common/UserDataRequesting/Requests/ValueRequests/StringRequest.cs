/*
 * A free-text request whose visitor hook calls VisitStringRequest before the base callbacks. The
 * initial value may be null, since the base asserts only the caption.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests
{
  public class StringRequest : RequestWithValueBase<string>
  {
    public StringRequest(IRequestText caption, string initialValue) : base(caption, initialValue)
    {
    }

    protected override void AcceptVisitor(
      IUserRequestVisitor visitor,
      IRequestVisitorScope scope)
    {
      visitor.VisitStringRequest(this);
      base.AcceptVisitor(visitor, scope);
    }
  }
}
