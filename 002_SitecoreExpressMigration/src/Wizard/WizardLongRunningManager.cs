/*
 * Adapts the wizard's busy counter to ILongOperationScopeManager. Enter raises the counter through
 * StartWait and Exit lowers it through StopWait, so each Enter needs a matching Exit.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard
{
  public class WizardLongRunningManager : ILongOperationScopeManager
  {
    public WizardLongRunningManager([NotNull] IWizardCore wizardCore)
    {
      Assert.ArgumentNotNull(wizardCore, "wizardCore");
      this.wizardCore = wizardCore;
    }

    #region ILongOperationScopeManager

    public void Enter()
    {
      wizardCore.StartWait();
    }

    public void Exit()
    {
      wizardCore.StopWait();
    }

    #endregion

    private readonly IWizardCore wizardCore;
  }
}
