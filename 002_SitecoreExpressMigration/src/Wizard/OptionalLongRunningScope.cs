/*
 * Works like LongRunningScope but accepts a null manager, in which case construction and Dispose
 * do nothing, so callers need not check for a manager.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard
{
  public class OptionalLongRunningScope : IDisposable
  {
    public OptionalLongRunningScope([CanBeNull] ILongOperationScopeManager scopeManager)
    {
      this.scopeManager = scopeManager;
      scopeManager?.Enter();
    }

    #region IDisposable

    public void Dispose()
    {
      scopeManager?.Exit();
    }

    #endregion

    [CanBeNull]
    private readonly ILongOperationScopeManager scopeManager;
  }
}
