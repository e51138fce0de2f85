using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration.Factory;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard;

namespace Sitecore.ExpressMigration.Pipelines.InitializeMainWindow
{
  /// <summary>
  /// Creates the configured wizard and initializes it, which enters its first step. The wizard is
  /// configured as a single instance, so the main window's view model gets this same one.
  /// </summary>
  public class InitializeWizard : IAsyncPipelineProcessor<InitializeMainWindowArgs>
  {
    [NotNull]
    private IFactory Factory { get; }

    [NotNull]
    private string WizardPath { get; }

    public InitializeWizard([NotNull] IFactory factory, [NotNull] string wizardPath)
    {
      Assert.ArgumentNotNull(factory, nameof(factory));
      Assert.ArgumentNotNullOrEmpty(wizardPath, nameof(wizardPath));

      this.Factory = factory;
      this.WizardPath = wizardPath;
    }

    /// <summary>
    /// Runs on the calling (UI) thread, as the steps build their views there.
    /// </summary>
    public virtual async Task ProcessAsync(InitializeMainWindowArgs args)
    {
      var wizardCore = this.Factory.CreateObject<IWizardCore>(this.WizardPath);
      await wizardCore.InitializeAsync();
    }
  }
}
