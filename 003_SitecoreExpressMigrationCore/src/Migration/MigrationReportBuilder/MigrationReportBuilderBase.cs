/*
 * Builds a migration report from the runner contexts. A factory turns the contexts into report
 * data, a subclass supplies the template text, a list of token bindings fills that template with
 * localized labels and values, and the result is written to the report file. Build runs these
 * steps in this fixed order and returns a summary holding the overall result and the report path.
 * The one localization service is shared by every label lookup, by the status and result maps, and
 * by the final token replacement. Success counts are derived from each status tracker as processed
 * units minus failed units.
 */
namespace Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder
{
  using System;
  using System.Collections.Generic;

  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder.ReportData;
  using Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder.ReportData.Summary;
  using Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder.TokenReplacing;
  using Sitecore.ExpressMigration.Core.Migration.Runners;
  using Sitecore.ExpressMigration.Core.Migration.Status;

  /// <summary>
  /// Represents base implementation of <see cref="IMigrationReportBuilder"/>.
  /// </summary>
  public abstract class MigrationReportBuilderBase : IMigrationReportBuilder
  {
    #region Properties

    /// <summary>
    /// Gets the localization service.
    /// </summary>
    [NotNull]
    private ILocalizationService LocalizationService { get; }

    /// <summary>
    /// Gets the log folder location.
    /// </summary>
    [NotNull]
    protected string LogFolderLocation { get; }

    /// <summary>
    /// Gets the factory of <see cref="IMigrationReportData"/> objects.
    /// </summary>
    [NotNull]
    private IMigrationReportDataFactory MigrationReportDataPopulationFactory { get; }

    /// <summary>
    /// Gets the report template source.
    /// </summary>
    /// <returns>The report template source.</returns>
    [NotNull]
    protected abstract string GetReportTemplateSource();

    /// <summary>
    /// Gets the report file path.
    /// </summary>
    [NotNull]
    protected string ReportFilePath { get; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MigrationReportBuilderBase"/> class.
    /// </summary>
    /// <param name="migrationReportDataPopulationFactory">The migration report population factory.</param>
    /// <param name="reportFilePath">The report file path.</param>
    /// <param name="logFolderLocation">The log folder location.</param>
    /// <param name="localizationService">The localization service.</param>
    protected MigrationReportBuilderBase([NotNull] IMigrationReportDataFactory migrationReportDataPopulationFactory, [NotNull] string reportFilePath, [NotNull] string logFolderLocation, [NotNull] ILocalizationService localizationService)
    {
      // Both paths must be non-empty, not only non-null. The report path is written to by Build,
      // and the log folder is placed into a link inside the report.
      Assert.ArgumentNotNull(migrationReportDataPopulationFactory, nameof(migrationReportDataPopulationFactory));
      Assert.ArgumentNotNullOrEmpty(reportFilePath, nameof(reportFilePath));
      Assert.ArgumentNotNullOrEmpty(logFolderLocation, nameof(logFolderLocation));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.MigrationReportDataPopulationFactory = migrationReportDataPopulationFactory;
      this.LocalizationService = localizationService;
      this.ReportFilePath = reportFilePath;
      this.LogFolderLocation = logFolderLocation;
    }

    #endregion Constructors

    #region Private methods

    /// <summary>
    /// Gets the success count from a tracker by subtracting failed units from processed units. For
    /// example, 120 processed and 5 failed give 115.
    /// </summary>
    private static ulong GetSuccessedUnitCount(IMigrationStatusTracker statusTracker)
    {
      return statusTracker.ProcessedUnitCount - statusTracker.FailedUnitCount;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Builds the migration report.
    /// </summary>
    /// <param name="runnerContexts">The runner contexts.</param>
    /// <param name="isFailed">The is failed.</param>
    /// <returns>The <see cref="IMigrationSummary"/>.</returns>
    public IMigrationSummary Build(IEnumerable<IMigrationRunnerContext> runnerContexts, bool isFailed)
    {
      // Only the contexts are checked here. isFailed is passed on to the data factory unchanged.
      Assert.ArgumentNotNull(runnerContexts, nameof(runnerContexts));

      // Report data is created before the template is loaded. A missing or empty template is
      // therefore detected only after the factory has already run.
      var reportData = this.GetMigrationReportData(runnerContexts, isFailed);
      string reportTemplateSource = this.GetReportTemplateSource();
      // Rejects a null or empty template before any token replacement or file write happens.
      Assert.IsNotNullOrEmpty(reportTemplateSource, nameof(reportTemplateSource));
      // The log folder is passed separately from the report data because it becomes a link in the
      // filled report.
      string reportSource = this.FillReportTemplateWithData(reportTemplateSource, reportData, this.LogFolderLocation);
      // The file is written before the summary is created. If the write throws, the exception
      // leaves Build and no summary is returned.
      this.WriteToReportFile(reportSource, this.ReportFilePath);

      // The summary pairs the overall result from the report data with the path the report was
      // just written to.
      return new MigrationSummary(reportData.MigrationSummaryResult, this.ReportFilePath);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Gets the migration report data.
    /// </summary>
    /// <param name="runnerContexts">The runner contexts.</param>
    /// <param name="isFailed">Indicates if the migration is failed.</param>
    /// <returns>The <see cref="IMigrationReportData"/>.</returns>
    [NotNull]
    protected virtual IMigrationReportData GetMigrationReportData([NotNull] IEnumerable<IMigrationRunnerContext> runnerContexts, bool isFailed)
    {
      // This is an overridable step. By default it hands the contexts and the failed flag straight
      // to the factory given to the constructor.
      return this.MigrationReportDataPopulationFactory.CreateMigrationReportData(runnerContexts, isFailed);
    }

    /// <summary>
    ///   Writes report data to destination file.
    /// </summary>
    /// <param name="reportSource">The report source.</param>
    /// <param name="reportFilePath">The report file destination.</param>
    protected virtual void WriteToReportFile([NotNull] string reportSource, [NotNull] string reportFilePath)
    {
      // WriteAllText creates the file, or overwrites an existing one, so each build replaces any
      // earlier report at the same path. Because the method is virtual, a subclass can replace how
      // the report is stored.
      System.IO.File.WriteAllText(reportFilePath, reportSource);
    }

    #endregion

    #region Private methods

    /// <summary>
    ///   Fills the report template with data.
    /// </summary>
    /// <param name="reportTemplateSource">The report template source.</param>
    /// <param name="reportData">The report data.</param>
    /// <param name="logFolderLocation">The log folder destination.</param>
    /// <returns>The filled with data report source</returns>
    [NotNull]
    private string FillReportTemplateWithData([NotNull] string reportTemplateSource, [NotNull] IMigrationReportData reportData, [NotNull] string logFolderLocation)
    {
      // Details of both instances feed the version, connection string and folder tokens below.
      // GetVersion asserts that each instance has a version, so a missing version on either side
      // stops the report before anything is written.
      InstanceInfo sourceInstanceInfo = reportData.InstancesMigration.SourceInstanceInfo;
      InstanceInfo targetInstanceInfo = reportData.InstancesMigration.TargetInstanceInfo;

      var tokenReplacerAggregate = new AggregateTokenReplacer(
        new LocalizeToken("MigrationReports_Migration_Report"),
        new LocalizeToken("MigrationReports_Migrated_Instances"),
        new LocalizeToken("MigrationReports_Sitecore_Revision"),
        new LocalizeToken("MigrationReports_Core_Database_Connection_String"),
        new LocalizeToken("MigrationReports_Master_Database_Connection_String"),
        new LocalizeToken("MigrationReports_File_System_Location"),
        new LocalizeToken("MigrationReports_Source_Instance"),
        new PutValue("MigrationReports_Source_Instance_Sitecore_Revision_Value", this.GetVersion(sourceInstanceInfo)),
        new PutValue("MigrationReports_Source_Instance_Core_Database_Connection_String_Value", sourceInstanceInfo.CoreConnectionString),
        new PutValue("MigrationReports_Source_Instance_Master_Database_Connection_String_Value", sourceInstanceInfo.MasterConnectionString),
        new PutValue("MigrationReports_Source_Instance_File_System_Location_Value", sourceInstanceInfo.WebsiteFolder),
        new LocalizeToken("MigrationReports_Target_Instance"),
        new PutValue("MigrationReports_Target_Instance_Sitecore_Revision_Value", this.GetVersion(targetInstanceInfo)),
        new PutValue("MigrationReports_Target_Instance_Core_Database_Connection_String_Value", targetInstanceInfo.CoreConnectionString),
        new PutValue("MigrationReports_Target_Instance_Master_Database_Connection_String_Value", targetInstanceInfo.MasterConnectionString),
        new PutValue("MigrationReports_Target_Instance_File_System_Location_Value", targetInstanceInfo.WebsiteFolder),
        new LocalizeTokenPutValue("MigrationReports_Migrate_File_System", this.GetMigrationStatusValue(reportData.FileSystemMigrationStatusTracker, true)),
        new LocalizeTokenPutValue("MigrationReports_Migrate_Core_Items", this.GetMigrationStatusValue(reportData.CoreDatabaseMigrationStatusTracker)),
        new LocalizeTokenPutValue("MigrationReports_Migrate_Master_Items", this.GetMigrationStatusValue(reportData.MasterDatabaseMigrationStatus)),
        new LocalizeToken("MigrationReports_Migration_Settings"),
        new LocalizeToken("MigrationReports_Migration_Results"),
        new LocalizeTokenPutValue("MigrationReports_Result", this.LocalizeMigrationResult(reportData.MigrationSummaryResult)),
        new LocalizeTokenPutValue("MigrationReports_Core_Items_Migrator", this.LocalizeRunnerStatus(reportData.CoreDatabaseMigrationStatusTracker.Status)),
        new LocalizeTokenPutValue("MigrationReports_Core_Items_Successfully_Migrated", GetSuccessedUnitCount(reportData.CoreDatabaseMigrationStatusTracker).ToString()),
        new LocalizeTokenPutValue("MigrationReports_Core_Items_Failed", reportData.CoreDatabaseMigrationStatusTracker.FailedUnitCount.ToString()),
        new LocalizeTokenPutValue("MigrationReports_Master_Item_Migrator", this.LocalizeRunnerStatus(reportData.MasterDatabaseMigrationStatus.Status)),
        new LocalizeTokenPutValue("MigrationReports_Master_Items_Successfully_Migrated", GetSuccessedUnitCount(reportData.MasterDatabaseMigrationStatus).ToString()),
        new LocalizeTokenPutValue("MigrationReports_Master_Items_Failed", reportData.MasterDatabaseMigrationStatus.FailedUnitCount.ToString()),
        new LocalizeTokenPutValue("MigrationReports_Files_Migrator", this.LocalizeRunnerStatus(reportData.FileSystemMigrationStatusTracker.Status)),
        new LocalizeTokenPutValue("MigrationReports_Files_Successfully_Migrated", GetSuccessedUnitCount(reportData.FileSystemMigrationStatusTracker).ToString()),
        new LocalizeTokenPutValue("MigrationReports_Files_Failed", reportData.FileSystemMigrationStatusTracker.FailedUnitCount.ToString()),
        new LocalizeTokenPutValue("MigrationReports_User_And_Roles_Migrator", this.LocalizeRunnerStatus(reportData.SecurityMigrationStatus.Status)),
        new LocalizeTokenPutValue("MigrationReports_Configuration_Migrator", this.LocalizeRunnerStatus(reportData.ConfigurationMigrationStatusTracker.Status)),
        new LocalizeTokenPutValue("MigrationReports_Total_Warnings", reportData.TotalWarnings.ToString()),
        new LocalizeToken("MigrationReports_Log_Files"),
        new PutValue("MigrationReports_Log_Files_Are_Available_In_Value", $"{this.LocalizationService.TranslateByKey("MigrationReports_Log_Files_Are_Available_In")} <a href='file:///{logFolderLocation}'>{logFolderLocation}</a>"));

      // The aggregate applies all the bindings above to the template, with the localization
      // service passed in alongside it.
      return tokenReplacerAggregate.ReplaceTokens(reportTemplateSource, this.LocalizationService);
    }

    /// <summary>
    ///   Gets the migration status value.
    /// </summary>
    /// <param name="migrationStatus">The migration status.</param>
    /// <param name="isFileSystem">The is file system.</param>
    /// <returns>The migration status value</returns>
    [NotNull]
    private string GetMigrationStatusValue([NotNull] IMigrationStatusTracker migrationStatus, bool isFileSystem = false)
    {
      Assert.ArgumentNotNull(migrationStatus, nameof(migrationStatus));

      // Only Finished and Skipped runners get a selection text. Every other status, including
      // Failed, falls through to the translated NA text.
      switch (migrationStatus.Status)
      {
        case MigrationRunnerStatus.Finished:
        case MigrationRunnerStatus.Skipped:
          // The translated format receives TotalToProcessUnitCount as {0} and TotalUnitCount as
          // {1}. For example, 30 to process out of 50 fills those placeholders with 30 and 50.
          // isFileSystem chooses the files format over the items format.
          return string.Format(this.LocalizationService.TranslateByKey(isFileSystem ? "MigrationReports_Files_Selected_Format" : "MigrationReports_Items_Selected_Format"), migrationStatus.TotalToProcessUnitCount, migrationStatus.TotalUnitCount);
      }

      return this.LocalizationService.TranslateByKey("MigrationReports_NA");
    }

    /// <summary>
    ///   Gets the version.
    /// </summary>
    /// <param name="instanceInfo">The instance information.</param>
    /// <returns>Sitecore version in the following format: 8.0 Update-3 (8.1.160519)</returns>
    [NotNull]
    [Pure]
    private string GetVersion([NotNull] InstanceInfo instanceInfo)
    {
      // A null version fails here, before parsing, so no report is produced for an instance that
      // lacks one.
      Assert.IsNotNull(instanceInfo.Version, $"{nameof(instanceInfo.Version)} version should be present.");

      // The stored version string is parsed and then rendered through the parsed object's
      // ToString. The report therefore shows the parsed form, not the raw stored text.
      return Data.Instance.Versioning.InstanceVersion.Parse(instanceInfo.Version).ToString();
    }

    /// <summary>
    /// Localizes the migration result.
    /// </summary>
    /// <param name="migrationRunnerStatus">The migration runner status.</param>
    /// <returns>The localized migration result.</returns>
    private string LocalizeMigrationResult(MigrationResult migrationRunnerStatus)
    {
      // The map is rebuilt on every call, so all four labels are translated each time even though
      // only one is returned.
      Dictionary<MigrationResult, string> migrationStatus = new Dictionary<MigrationResult, string>
                                                          {
                                                            { MigrationResult.Failed, this.LocalizationService.TranslateByKey("MigrationResult_Failed") },
                                                            { MigrationResult.Cancelled, this.LocalizationService.TranslateByKey("MigrationResult_Cancelled") },
                                                            { MigrationResult.Done, this.LocalizationService.TranslateByKey("MigrationResult_Done") },
                                                            { MigrationResult.DoneWithWarnings, this.LocalizationService.TranslateByKey("MigrationResult_DoneWithWarnings") }
                                                          };

      // Any MigrationResult value other than these four keys makes the indexer throw
      // KeyNotFoundException.
      return migrationStatus[migrationRunnerStatus];
    }

    /// <summary>
    /// Localizes the runner status.
    /// </summary>
    /// <param name="migrationRunnerStatus">The migration runner status.</param>
    /// <returns>The localized runner status.</returns>
    private string LocalizeRunnerStatus(MigrationRunnerStatus migrationRunnerStatus)
    {
      // Covers seven runner statuses. Like the result map, it is rebuilt and fully translated on
      // each call, and the report calls this method five times.
      var migrationStatus = new Dictionary<MigrationRunnerStatus, string>
      {
        { MigrationRunnerStatus.Failed, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Failed") },
        { MigrationRunnerStatus.Finished, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Finished") },
        { MigrationRunnerStatus.InProgress, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_InProgress") },
        { MigrationRunnerStatus.Paused, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Paused") },
        { MigrationRunnerStatus.Queued, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Queued") },
        { MigrationRunnerStatus.Skipped, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Skipped") },
        { MigrationRunnerStatus.Disabled, this.LocalizationService.TranslateByKey("Wizard_Steps_Migration_Status_Disabled") }
      };

      // A status with no entry makes the indexer throw KeyNotFoundException, which propagates out
      // of Build.
      return migrationStatus[migrationRunnerStatus];
    }
    #endregion
  }
}
