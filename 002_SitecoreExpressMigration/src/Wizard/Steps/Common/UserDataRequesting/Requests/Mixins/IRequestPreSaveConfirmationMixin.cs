using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public interface IRequestPreSaveConfirmationMixin : IRequestMixin
  {
    IList<IPreSaveConfirmation> Confirmations { get; }

    /// <summary>
    /// The messages of the confirmations that apply now; empty when there is nothing to confirm.
    /// </summary>
    IEnumerable<string> GetConfirmations();
  }
}
