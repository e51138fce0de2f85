/*
 * Collects the pre-save confirmations for one request and yields the messages of those whose
 * condition currently holds.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public class RequestPreSaveConfirmationMixin : IRequestPreSaveConfirmationMixin
  {
    public RequestPreSaveConfirmationMixin(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      Request = request;
    }

    public IUserDataRequest Request { get; }

    public IList<IPreSaveConfirmation> Confirmations { get; } = new List<IPreSaveConfirmation>();

    public IEnumerable<string> GetConfirmations()
    {
      // Deferred: the conditions run each time the result is enumerated, not here. Null messages
      // are dropped, so when no confirmation matches, the sequence is empty.
      return Confirmations.Select(c => c.GetConfirmationMessage(Request))
        .Where(m => m != null);
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      // Each confirmation is offered to the visitor, so localizable ones such as
      // ConditionalConfirmation get translated.
      visitor.VisitPreSaveConfirmationMixin(this);

      foreach (var confirmation in Confirmations)
      {
        visitor.AcceptVisitorIfSupports(confirmation);
      }
    }
  }
}
