/*
 * Runs save actions in three full passes over the request tree. Every BeforeNormal action anywhere
 * finishes before any Normal one, and every Normal one before any AfterNormal.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public class TriggerSaveActionsVisitor : UserRequestVisitorBase, ITriggerSaveActionsVisitor
  {
    public void TriggerSaveForAllRequests(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      QueueToRun = RequestSaveActionQueue.BeforeNormal;
      request.AcceptVisitor(this);

      QueueToRun = RequestSaveActionQueue.Normal;
      request.AcceptVisitor(this);

      QueueToRun = RequestSaveActionQueue.AfterNormal;
      request.AcceptVisitor(this);
    }

    public override void VisitSaveActionMixin(IRequestSaveActionMixin mixin)
    {
      base.VisitSaveActionMixin(mixin);

      mixin.RunSaveActions(QueueToRun);
    }

    /// <summary>
    /// Set before each pass and read by every save-mixin visit during it.
    /// </summary>
    private RequestSaveActionQueue QueueToRun { get; set; }
  }
}
