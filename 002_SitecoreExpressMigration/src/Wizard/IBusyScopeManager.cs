using System;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// The wizard stays busy until the returned scope is disposed; scopes stack.
  /// </summary>
  public interface IBusyScopeManager
  {
    IDisposable EnterBusyScope();
  }
}
