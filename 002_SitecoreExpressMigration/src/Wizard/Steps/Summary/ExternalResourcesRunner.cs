using System.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  /// <summary>
  /// Hands the resource to Windows: Explorer with the file selected, or the default browser.
  /// </summary>
  public class ExternalResourcesRunner : IExternalResourcesRunner
  {
    public void HighlightFileOnFileSystem(string fileReportPath)
    {
      Process.Start("explorer.exe", $"/select,\"{fileReportPath}\"");
    }

    public void OpenLinkInBrowser(string link)
    {
      Process.Start(link);
    }
  }
}
