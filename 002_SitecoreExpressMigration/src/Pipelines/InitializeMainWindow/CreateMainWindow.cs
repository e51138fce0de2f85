using Sitecore.ExpressMigration.Core.Configuration.Factory;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;

namespace Sitecore.ExpressMigration.Pipelines.InitializeMainWindow
{
  /// <summary>
  /// Creates the configured main window, with its view model and the wizard view inside, and hands
  /// it to the args.
  /// </summary>
  public class CreateMainWindow : IPipelineProcessor<InitializeMainWindowArgs>
  {
    [NotNull]
    private IFactory Factory { get; }

    [NotNull]
    private string MainWindowPath { get; }

    public CreateMainWindow([NotNull] IFactory factory, [NotNull] string mainWindowPath)
    {
      Assert.ArgumentNotNull(factory, nameof(factory));
      Assert.ArgumentNotNullOrEmpty(mainWindowPath, nameof(mainWindowPath));

      this.Factory = factory;
      this.MainWindowPath = mainWindowPath;
    }

    public virtual void Process(InitializeMainWindowArgs args)
    {
      args.MainWindow = this.Factory.CreateObject<MainWindow>(this.MainWindowPath);
    }
  }
}
