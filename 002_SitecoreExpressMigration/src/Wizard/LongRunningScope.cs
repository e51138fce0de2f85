/*
 * Ties a long-operation scope to a using block. Construction calls Enter on the manager and
 * Dispose calls Exit, so a single dispose pairs one Enter with one Exit.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard
{
  public class LongRunningScope : IDisposable
  {
    public LongRunningScope([NotNull] ILongOperationScopeManager scopeManager)
    {
      Assert.ArgumentNotNull(scopeManager, "scopeManager");

      this.scopeManager = scopeManager;
      scopeManager.Enter();
    }

    #region IDisposable

    public void Dispose()
    {
      scopeManager.Exit();
    }

    #endregion

    [NotNull]
    private readonly ILongOperationScopeManager scopeManager;
  }
}
