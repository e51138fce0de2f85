/*
 * Finalizes the wizard by asking the current WPF application to shut down, then returns an
 * already-completed task because the work is synchronous.
 */
using System.Threading.Tasks;
using System.Windows;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard
{
  [UsedImplicitly]
  public class ShutdownApplicationFinalizer : IWizardFinalizer
  {
    public Task FinalizeAsync()
    {
      Application.Current.Shutdown();
      return TaskUtil.CompletedTask;
    }
  }
}
