/*
 * Produces an HTML migration report file from a Razor-style template. The template's location is
 * fixed at construction, relative to the application's base directory. RenderReport wraps the
 * report data with localized strings, reads the template again on every call, passes it to the
 * template compiler, and writes the output as an .html file in the given directory. It then
 * returns a MigrationReport that points to that file.
 */
using System;
using System.IO.Abstractions;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Reporting;
using Sitecore.ExpressMigration.Core.Migration.Reporting.Rendering;

namespace Sitecore.ExpressMigration.ExternalProxy.MigrationReporting
{
  public class TemplateReportRenderer : IMigrationReportRenderer
  {
    private IFileSystem FileSystem { get; }
    private ILocalizationService LocalizationService { get; }
    private ITemplateCompiler TemplateCompiler { get; }
    private string TemplateFilePath { get; }

    /// <summary>
    /// Convenience constructor that uses the real file system and the service locator's
    /// localization service.
    /// </summary>
    public TemplateReportRenderer(string templateRelativePath, ITemplateCompiler templateCompiler) 
      : this(templateRelativePath, templateCompiler, new FileSystem(), ServiceLocator.LocalizationService)
    {
    }

    public TemplateReportRenderer(
      string templateRelativePath,
      ITemplateCompiler templateCompiler,
      IFileSystem fileSystem,
      ILocalizationService localizationService)
    {
      Assert.ArgumentNotNullOrEmpty(templateRelativePath, "templateRelativePath");
      Assert.ArgumentNotNull(templateCompiler, "templateCompiler");
      Assert.ArgumentNotNull(fileSystem, "fileSystem");
      Assert.ArgumentNotNull(localizationService, "localizationService");

      this.TemplateCompiler = templateCompiler;
      this.FileSystem = fileSystem;
      this.LocalizationService = localizationService;
      // The path is resolved against AppDomain.CurrentDomain.BaseDirectory, not the current
      // working directory, so the template is found next to the application regardless of where it
      // is started.
      this.TemplateFilePath = fileSystem.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templateRelativePath);
    }

    public IMigrationReport RenderReport(MigrationReportData data, string outputDir, string fileNameNoExt)
    {
      // Create render model
      var renderData = new ReportRenderData(data, this.LocalizationService);

      // Render
      var template = this.FileSystem.File.ReadAllText(this.TemplateFilePath);
      // The compiler receives ReportRenderData as its model, so the template reaches data through
      // ReportData and labels through Strings.
      var htmlContent = this.TemplateCompiler.CompileFile(template, renderData);
      
      // Save
      this.FileSystem.Directory.CreateDirectory(outputDir);
      // For outputDir "C:\out" and fileNameNoExt "report1" this gives "C:\out\report1.html".
      // CreateDirectory has already ensured that the folder exists, and WriteAllText replaces any
      // existing file at that path.
      var reportPath = this.FileSystem.Path.Combine(outputDir, $"{fileNameNoExt}.html");
      this.FileSystem.File.WriteAllText(reportPath, htmlContent);

      return new MigrationReport(reportPath);
    }
  }
}
