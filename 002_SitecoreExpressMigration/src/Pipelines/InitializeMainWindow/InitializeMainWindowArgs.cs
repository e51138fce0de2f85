using Sitecore.ExpressMigration.Core.Pipelines;

namespace Sitecore.ExpressMigration.Pipelines.InitializeMainWindow
{
  /// <summary>
  /// Arguments of the initialize.mainWindow pipeline; its processors must set
  /// <see cref="MainWindow"/>, which App then shows.
  /// </summary>
  public class InitializeMainWindowArgs : PipelineArgs
  {
    public MainWindow MainWindow { get; set; }
  }
}
