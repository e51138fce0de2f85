using System;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// Each scope keeps the move disabled until it is disposed; scopes stack.
  /// </summary>
  public interface IWizardNavigationController
  {
    IDisposable EnterDisabledMoveNextScope();

    IDisposable EnterDisabledMovePrevScope();
  }
}
