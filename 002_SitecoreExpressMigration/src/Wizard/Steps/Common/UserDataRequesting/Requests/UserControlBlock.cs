/*
 * Wraps an existing WPF control as a request block so it can sit among other requests. A visit
 * reports it as a user control block, then runs the base request visit.
 */
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public class UserControlBlock : UserRequestBase
  {
    #region Properties

    public Control Control { get; }

    #endregion

    #region Constructors

    public UserControlBlock(Control control)
    {
      Control = control;
    }

    #endregion

    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitUserControlBlock(this);
      base.AcceptVisitor(visitor, scope);
    }
  }
}
