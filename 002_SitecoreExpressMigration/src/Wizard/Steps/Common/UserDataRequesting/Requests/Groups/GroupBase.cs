/*
 * Base for request groups: holds child requests in an observable list, supports
 * collection-initializer syntax through Add and IEnumerable, and carries visitors from the group
 * down to each child.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups
{
  public abstract class GroupBase : UserRequestBase, IGroup, IEnumerable
  {
    public void Add(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      InnerRequests.Add(request);
      (request as IParentRequestConsumer)?.ConsumeParentRequest(this);
    }

    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitGroup(this);
      base.AcceptVisitor(visitor, scope);

      // Children are visited only when the scope allows, and always after this group's own visits.
      if (!scope.VisitInnerRequests)
      {
        return;
      }

      foreach (var request in InnerRequests)
      {
        request.AcceptVisitor(visitor);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() => InnerRequests.GetEnumerator();

    public IList<IUserDataRequest> InnerRequests { get; } = new ObservableCollection<IUserDataRequest>();
  }
}
