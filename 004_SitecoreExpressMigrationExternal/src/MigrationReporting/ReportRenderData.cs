/*
 * Model handed to the report template: the migration report data together with localized UI
 * strings.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Migration.Reporting;

namespace Sitecore.ExpressMigration.ExternalProxy.MigrationReporting
{
  public class ReportRenderData
  {
    public MigrationReportData ReportData { get; }
    public LocalizedStrings Strings { get; }

    public ReportRenderData(MigrationReportData reportData, ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(reportData, "reportData");
      Assert.ArgumentNotNull(localizationService, "localizationService");
      
      this.ReportData = reportData;
      this.Strings = new LocalizedStrings(localizationService);
    }

    /// <summary>
    /// Each property looks up its key on every access and does not cache the result, so the text
    /// follows the localization service's current state at render time.
    /// </summary>
    public class LocalizedStrings
    {
      private ILocalizationService Loc { get; }

      public string LogFilePath => this.Loc.TranslateByKey("MigrationReport_Logs_LogFilePath");
      public string ReportCaption => this.Loc.TranslateByKey("MigrationReport_Caption");
      public string ResultTotalWarnings => this.Loc.TranslateByKey("MigrationReport_Result_TotalWarnings");
      public string SectionHeaderLogs => this.Loc.TranslateByKey("MigrationReport_SectionHeaders_Logs");
      public string SectionHeaderResult => this.Loc.TranslateByKey("MigrationReport_SectionHeaders_Result");
      public string SectionHeaderSelection => this.Loc.TranslateByKey("MigrationReport_SectionHeaders_Selection");
      public string SectionHeaderSettings => this.Loc.TranslateByKey("MigrationReport_SectionHeaders_Settings");

      public LocalizedStrings(ILocalizationService localizationService)
      {
        // There is no null check here. ReportRenderData asserts the service before it constructs
        // this class.
        this.Loc = localizationService;
      }
    }
  }
}
