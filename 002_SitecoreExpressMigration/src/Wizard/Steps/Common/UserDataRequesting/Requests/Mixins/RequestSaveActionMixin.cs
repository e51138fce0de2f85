/*
 * Holds a request's save actions and runs those registered for a given queue, passing the request
 * to each.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public class RequestSaveActionMixin : IRequestSaveActionMixin
  {
    public RequestSaveActionMixin(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      Request = request;
    }

    public IUserDataRequest Request { get; }

    public IList<RequestSaveAction> SaveActions { get; } = new List<RequestSaveAction>();

    public void RunSaveActions(RequestSaveActionQueue queue)
    {
      // Actions run in the order they were added, and those for other queues are skipped; an
      // exception from one action stops the ones after it.
      foreach (var action in SaveActions.Where(a => a.Queue == queue))
      {
        action.Action(Request);
      }
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitSaveActionMixin(this);
    }
  }
}
