/*
 * Renders the migration report from the shipped Razor template with hand-built report data and
 * checks the HTML written to a temp folder. A localization service that echoes each key in
 * brackets lets the test find every caption by its key. An entry value containing markup
 * characters checks that values are HTML-encoded.
 */
namespace Sitecore.ExpressMigration.Tests.External
{
  using System;
  using System.IO;
  using System.IO.Abstractions;

  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Core.Migration.Reporting;
  using Sitecore.ExpressMigration.ExternalProxy.MigrationReporting;
  using Xunit;

  public class ReportRenderingTests : IDisposable
  {
    /// <summary>
    /// The shipped template, copied beside the test assembly as it is beside the program.
    /// </summary>
    private const string TemplateRelativePath = "Reports/MigrationReport.cshtml";

    /// <summary>
    /// A new root is made per test; the report folder is created beneath it and removed with it in
    /// Dispose.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      Directory.Delete(this.root, true);
    }

    [Fact]
    public void MigrationReportIsRenderedWithTheShippedTemplate()
    {
      // Only a few fields are set, with values distinctive enough to find in the HTML.
      var data = new MigrationReportData { LogFilesPath = "/data/logs", TotalWarnings = 7 };
      var source = new MigrationReportData.SectionData("Source instance");
      source.Data.Add(new MigrationReportEntry("Version", "8.2", ReportEntryKind.Regular));
      data.SettingSections.Add(source);
      data.SelectionData.Add(new MigrationReportEntry("Master database", "Yes", ReportEntryKind.Regular));
      // The angle brackets and ampersand must appear encoded in the output.
      data.ResultsData.Add(new MigrationReportEntry("Files", "Migrated <all> & done", ReportEntryKind.Success));
      data.ResultsData.Add(new MigrationReportEntry("Security", "Failed", ReportEntryKind.Error));
      var renderer = new TemplateReportRenderer(TemplateRelativePath, new RazorTemplateCompiler(), new FileSystem(), new KeyEchoLocalizationService());

      var outputDir = Path.Combine(this.root, "Reports");

      // Writes MigrationReport_1.html into outputDir and returns its path in the result.
      var report = renderer.RenderReport(data, outputDir, "MigrationReport_1");

      Assert.Equal(Path.Combine(outputDir, "MigrationReport_1.html"), report.ReportFilePath);
      var html = File.ReadAllText(report.ReportFilePath);
      // Each result row is expected as three cells, name, value and kind, with the kind shown as
      // its enum name.
      foreach (var expected in new[]
      {
        "[MigrationReport_Caption]", "Source instance", "8.2", "Master database",
        "<td>Files</td><td>Migrated &lt;all&gt; &amp; done</td><td>Success</td>",
        "<td>Security</td><td>Failed</td><td>Error</td>",
        "[MigrationReport_Result_TotalWarnings] 7", "[MigrationReport_Logs_LogFilePath] /data/logs"
      })
      {
        Assert.Contains(expected, html);
      }

      // The raw value must not appear unencoded anywhere in the page.
      Assert.DoesNotContain("<all>", html);
    }

    /// <summary>
    /// Every translation becomes "[key]", so the expected strings above contain keys instead of
    /// localized text.
    /// </summary>
    private class KeyEchoLocalizationService : ILocalizationService
    {
      public ILocalizationService CreateScopedService(ITranslationsReader translationsReader)
      {
        // If the renderer asked for a scoped service, the test would fail here.
        throw new NotSupportedException();
      }

      public string TranslateByKey(string key)
      {
        return "[" + key + "]";
      }

      public bool TryTranslateByKey(string key, out string result)
      {
        // Always succeeds, so no key falls back to other text.
        result = this.TranslateByKey(key);
        return true;
      }
    }
  }
}
