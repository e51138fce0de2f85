/*
 * Lets a request hold save actions and run them for the RequestSaveActionQueue passed in.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public interface IRequestSaveActionMixin : IRequestMixin
  {
    IList<RequestSaveAction> SaveActions { get; }

    void RunSaveActions(RequestSaveActionQueue queue);
  }
}
