/*
 * Pairs a save action with the queue it belongs to; RequestSaveActionMixin runs an action only
 * when asked to run that queue.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public struct RequestSaveAction
  {
    public RequestSaveAction(RequestSaveActionQueue queue, Action<IUserDataRequest> action)
    {
      Assert.ArgumentNotNull(action, nameof(action));
      Queue = queue;
      Action = action;
    }

    public Action<IUserDataRequest> Action { get; }

    public RequestSaveActionQueue Queue { get; }
  }
}
