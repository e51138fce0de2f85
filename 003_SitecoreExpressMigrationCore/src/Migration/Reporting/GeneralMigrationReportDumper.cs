/*
 * Fills a migration report through an IMigrationReportBuilder after a migration has run.
 * DumpMigrationStatusToReport reads the stored migration from IMigrationStorage and looks up the
 * status of five runners by their known keys among the runner contexts. It then writes, in this
 * order: settings sections for the source, target and optional comparison instances; selection
 * rows for the core database, master database and files; a global result row; per-runner result
 * rows; a warning total; and the log directory. Static helpers map result and runner-status enums
 * to localization keys and report entry kinds, and every label is translated through the
 * localization service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Core.Migration.Runners;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
  public class GeneralMigrationReportDumper : IGeneralMigrationReportDumper
  {
    /// <summary>
    /// Used only for path handling of the log directory at the end of the dump; nothing is read
    /// from or written to disk here.
    /// </summary>
    private IFileSystem FileSystem { get; }
    private ILocalizationService LocalizationService { get; }
    private ILogger Logger { get; }
    private IMigrationStorage MigrationStorage { get; }

    /// <summary>
    /// Default wiring for callers without injection: a real file system plus the services held by
    /// ServiceLocator, all forwarded to the checked constructor below.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public GeneralMigrationReportDumper() : this(new FileSystem(), ServiceLocator.MigrationStorage
      , ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    /// <summary>
    /// Each dependency is asserted non-null before being stored, so the members below use them
    /// without further checks.
    /// </summary>
    public GeneralMigrationReportDumper(IFileSystem fileSystem, IMigrationStorage migrationStorage
      , ILocalizationService localizationService, ILogger logger)
    {
      Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      FileSystem = fileSystem;
      MigrationStorage = migrationStorage;
      LocalizationService = localizationService;
      Logger = logger;
    }

    /// <summary>
    /// Successful units are processed units minus failed ones; for example, 120 processed with 5
    /// failed gives 115. Both counts are unsigned, so the subtraction expects FailedUnitCount not
    /// to exceed ProcessedUnitCount.
    /// </summary>
    private static ulong CalculateSuccessfullyMigratedUnitCount(IMigrationStatusTracker statusTracker)
    {
      return statusTracker.ProcessedUnitCount - statusTracker.FailedUnitCount;
    }

    /// <summary>
    /// Takes the status of the first context whose runner key equals the given key with ordinal
    /// string comparison; if keys are duplicated, later contexts are ignored.
    /// </summary>
    private static IMigrationStatus FindMigrationStatusByRunnerKey(IEnumerable<IMigrationRunnerContext> runnerContexts,
      string runnerKey)
    {
      var migrationStatus
        = runnerContexts
          .Where(context => context.Runner.Key == runnerKey)
          .Select(context => context.MigrationStatus)
          .FirstOrDefault();
      // When no context matches, FirstOrDefault yields null, and the assertion receives a message
      // built from the missing key.
      Assert.IsNotNull(migrationStatus, key => $"Can't find migration runner by: \"{key}\" key", runnerKey);

      return migrationStatus;
    }

    /// <summary>
    /// Maps the overall result to a row style: Failed and Cancelled both render as Error, and any
    /// value not listed falls back to Regular.
    /// </summary>
    private static ReportEntryKind GetMigrationResultEntryKind(MigrationResult result)
    {
      switch (result)
      {
        case MigrationResult.Done:
          return ReportEntryKind.Success;

        case MigrationResult.DoneWithWarnings:
          return ReportEntryKind.Warning;

        case MigrationResult.Failed:
        case MigrationResult.Cancelled:
          return ReportEntryKind.Error;

        default:
          return ReportEntryKind.Regular;
      }
    }

    /// <summary>
    /// As in the entry-kind mapping, any result not listed is shown with the shared N/A text.
    /// </summary>
    private static string GetMigrationResultLocalizationKey(MigrationResult migrationResult)
    {
      switch (migrationResult)
      {
        case MigrationResult.Done:
          return "MigrationReport_Result_MigrationStatus_Done";

        case MigrationResult.DoneWithWarnings:
          return "MigrationReport_Result_MigrationStatus_DoneWithWarnings";

        case MigrationResult.Failed:
          return "MigrationReport_Result_MigrationStatus_Failed";

        case MigrationResult.Cancelled:
          return "MigrationReport_Result_MigrationStatus_Cancelled";

        default:
          return "MigrationReport_Common_NA";
      }
    }

    /// <summary>
    /// Skipped and Disabled share the Skipped style even though their texts differ; any status not
    /// listed is Regular.
    /// </summary>
    private static ReportEntryKind GetRunnerStatusEntryKind(MigrationRunnerStatus runnerStatus)
    {
      switch (runnerStatus)
      {
        case MigrationRunnerStatus.Finished:
          return ReportEntryKind.Success;

        case MigrationRunnerStatus.Failed:
          return ReportEntryKind.Error;

        case MigrationRunnerStatus.Skipped:
        case MigrationRunnerStatus.Disabled:
          return ReportEntryKind.Skipped;

        default:
          return ReportEntryKind.Regular;
      }
    }

    /// <summary>
    /// Parallels GetRunnerStatusEntryKind: the same four statuses get their own text, and
    /// everything else gets N/A.
    /// </summary>
    private static string GetRunnerStatusLocalizationKey(MigrationRunnerStatus runnerStatus)
    {
      switch (runnerStatus)
      {
        case MigrationRunnerStatus.Finished:
          return "MigrationReport_Result_RunnerState_Finished";

        case MigrationRunnerStatus.Failed:
          return "MigrationReport_Result_RunnerState_Failed";

        case MigrationRunnerStatus.Skipped:
          return "MigrationReport_Result_RunnerState_Skipped";

        case MigrationRunnerStatus.Disabled:
          return "MigrationReport_Result_RunnerState_Disabled";

        default:
          return "MigrationReport_Common_NA";
      }
    }

    /// <summary>
    /// Each of the five known keys is looked up in runnerContexts, so a missing runner reaches the
    /// assertion in FindMigrationStatusByRunnerKey. migrationResult only affects the global result
    /// row.
    /// </summary>
    public void DumpMigrationStatusToReport(IMigrationReportBuilder reportBuilder,
      IEnumerable<IMigrationRunnerContext> runnerContexts, MigrationResult migrationResult)
    {
      Assert.ArgumentNotNull(reportBuilder, nameof(reportBuilder));
      Assert.ArgumentNotNull(runnerContexts, nameof(runnerContexts));

      // A delegate over TranslateByKey keeps the many label lookups short; each call takes a
      // localization key and returns the translated text.
      Func<string, string> translateFunc = LocalizationService.TranslateByKey;

      // The stored migration supplies the instance settings printed below and the flag that
      // decides whether a comparison section appears.
      var migration = MigrationStorage.GetOrCreateMigration();
      // Materialized once because the sequence is enumerated five times for the lookups and again
      // for the warning total; a lazy source would otherwise be re-evaluated on each pass.
      var runnerContextsArray = runnerContexts.ToArray();
      var coreDbRunnerStatus = FindMigrationStatusByRunnerKey(runnerContextsArray, KnownMigrationKeys.CoreDbMigration);
      var masterDbRunnerStatus = FindMigrationStatusByRunnerKey(runnerContextsArray, KnownMigrationKeys.MasterDbMigration);
      var filesRunnerStatus = FindMigrationStatusByRunnerKey(runnerContextsArray, KnownMigrationKeys.FilesMigration);
      var securityRunnerStatus = FindMigrationStatusByRunnerKey(runnerContextsArray, KnownMigrationKeys.SecurityMigration);
      var configurationRunnerStatus = FindMigrationStatusByRunnerKey(runnerContextsArray, KnownMigrationKeys.ConfigurationMigration);

      // SECTION: Source instance settings
      var sourceInstanceSectionData = reportBuilder.AddSettingsSection(translateFunc("MigrationReport_Settings_SourceInstance"));
      AddSitecoreInstanceSettings(migration.SourceInstanceInfo, sourceInstanceSectionData);

      // SECTION: Target instance settings
      var targetInstanceSectionData = reportBuilder.AddSettingsSection(translateFunc("MigrationReport_Settings_TargetInstance"));
      AddSitecoreInstanceSettings(migration.TargetInstanceInfo, targetInstanceSectionData);

      // SECTION: Comparison instance settings (if was enabled)
      if (migration.UseComparisonInstance)
      {
        var comparisonInstanceSectionData = reportBuilder.AddSettingsSection(translateFunc("MigrationReport_Settings_ComparisonInstance"));
        // The comparison section is written only when that instance was used, and it omits the
        // revision row because addVersionInfo is false.
        AddSitecoreInstanceSettings(migration.ComparisonInstanceInfo, comparisonInstanceSectionData, false);
      }

      // SECTION: What was requested to be migrated info
      reportBuilder.AddSelectionData(translateFunc("MigrationReport_Selection_CoreDatabase"),
        FormatNumberOfItemsToProcess(coreDbRunnerStatus, "MigrationReport_Selection_ItemsCount_Format"));
      reportBuilder.AddSelectionData(translateFunc("MigrationReport_Selection_MasterDatabase"),
        FormatNumberOfItemsToProcess(masterDbRunnerStatus, "MigrationReport_Selection_ItemsCount_Format"));
      // The file-system row uses the files-count format key, while both database rows use the
      // items-count format key.
      reportBuilder.AddSelectionData(translateFunc("MigrationReport_Selection_FileSystem"),
        FormatNumberOfItemsToProcess(filesRunnerStatus, "MigrationReport_Selection_FilesCount_Format"));

      // SECTION: The migration resulted
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_GlobalResult"),
        translateFunc(GetMigrationResultLocalizationKey(migrationResult)),
        GetMigrationResultEntryKind(migrationResult));

      // SUBSECTION: Core Db migration resulted
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_CoreDb_Migrator")
        , translateFunc(GetRunnerStatusLocalizationKey(coreDbRunnerStatus.Status))
        , GetRunnerStatusEntryKind(coreDbRunnerStatus.Status));

      // Database, file and configuration runners each get three rows: status, successful count and
      // failed count. The successful-count row is added without an entry kind argument.
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_CoreDb_MigratedSuccessfully")
        , CalculateSuccessfullyMigratedUnitCount(coreDbRunnerStatus).ToString());
      // The failed-count row is styled as Error only when at least one unit failed; zero stays
      // Regular.
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_CoreDb_FailedToMigrate")
        , coreDbRunnerStatus.FailedUnitCount.ToString()
        , coreDbRunnerStatus.FailedUnitCount > 0
          ? ReportEntryKind.Error
          : ReportEntryKind.Regular);

      // SUBSECTION: Master Db migration result
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_MasterDb_Migrator")
        , translateFunc(GetRunnerStatusLocalizationKey(masterDbRunnerStatus.Status))
        , GetRunnerStatusEntryKind(masterDbRunnerStatus.Status));

      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_MasterDb_MigratedSuccessfully")
        , CalculateSuccessfullyMigratedUnitCount(masterDbRunnerStatus).ToString());
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_MasterDb_FailedToMigrate")
        , masterDbRunnerStatus.FailedUnitCount.ToString()
        , masterDbRunnerStatus.FailedUnitCount > 0
          ? ReportEntryKind.Error
          : ReportEntryKind.Regular);

      // SUBSECTION: FileSystem migration result
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Files_Migrator")
        , translateFunc(GetRunnerStatusLocalizationKey(filesRunnerStatus.Status))
        , GetRunnerStatusEntryKind(filesRunnerStatus.Status));

      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Files_MigratedSuccessfully")
        , CalculateSuccessfullyMigratedUnitCount(filesRunnerStatus).ToString());
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Files_FailedToMigrate")
        , filesRunnerStatus.FailedUnitCount.ToString()
        , filesRunnerStatus.FailedUnitCount > 0
          ? ReportEntryKind.Error
          : ReportEntryKind.Regular);

      // SUBSECTION: Security migration result
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_UserAndRoles_Migrator")
        , translateFunc(GetRunnerStatusLocalizationKey(securityRunnerStatus.Status))
        , GetRunnerStatusEntryKind(securityRunnerStatus.Status));

      // SUBSECTION: Configuration migration result
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Configuration_Migrator")
        , translateFunc(GetRunnerStatusLocalizationKey(configurationRunnerStatus.Status))
        , GetRunnerStatusEntryKind(configurationRunnerStatus.Status));

      // Unlike the security runner, which reports only its status, the configuration runner also
      // gets successful and failed counts.
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Configuration_MigratedSuccessfully")
        , CalculateSuccessfullyMigratedUnitCount(configurationRunnerStatus).ToString());
      // After this last per-runner row, the warning total sums FailedUnitCount over every passed
      // context whose status is Finished, not only the five above. Failures inside a finished
      // runner therefore count as warnings, while those of Failed or Skipped runners are left out.
      // For example, core Finished with 3 failed and files Failed with 7 failed gives 3; with no
      // contexts the seed 0 is kept.
      reportBuilder.AddResultsData(translateFunc("MigrationReport_Result_Configuration_FailedToMigrate")
        , configurationRunnerStatus.FailedUnitCount.ToString()
        , configurationRunnerStatus.FailedUnitCount > 0
          ? ReportEntryKind.Error
          : ReportEntryKind.Regular);

      // END SUBSECTION
      reportBuilder.SetResultTotalWarnings(runnerContextsArray
        .Where(migrationRunnerContext =>
          migrationRunnerContext.MigrationStatus.Status == MigrationRunnerStatus.Finished)
        .Aggregate(0ul, (current, migrationRunnerContext) =>
          current + migrationRunnerContext.MigrationStatus.FailedUnitCount));

      // The log directory is the folder of the logger's current file. When the logger has no path,
      // or its folder resolves to null, the report points to a logs folder under the application
      // base directory.
      var logDirectory = Logger.LogFilePath;
      if (logDirectory != null)
      {
        logDirectory = FileSystem.Path.GetDirectoryName(logDirectory);
      }

      reportBuilder.SetLogFilesDirPath(logDirectory
                                       ?? FileSystem.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"));
    }

    /// <summary>
    /// Writes an instance's rows into the given section in a fixed order: an optional revision, the
    /// core and master connection strings, then the website folder. Values are handed to AddData as
    /// stored on the instance info.
    /// </summary>
    private void AddSitecoreInstanceSettings(Data.Instance.InstanceInfo instanceInfo
      , IReportSectionDataAppender sectionDataAppender, bool addVersionInfo = true)
    {
      Func<string, string> translateFunc = LocalizationService.TranslateByKey;

      if (addVersionInfo)
      {
        sectionDataAppender.AddData(translateFunc("MigrationReport_Settings_SitecoreRevision")
          , instanceInfo.Version);
      }
      sectionDataAppender.AddData(translateFunc("MigrationReport_Settings_ConnectionString_CoreDatabase")
        , instanceInfo.CoreConnectionString);
      sectionDataAppender.AddData(translateFunc("MigrationReport_Settings_ConnectionString_MasterDatabase")
        , instanceInfo.MasterConnectionString);
      sectionDataAppender.AddData(translateFunc("MigrationReport_Settings_FileSystemLocation")
        , instanceInfo.WebsiteFolder);
    }

    /// <summary>
    /// For Finished, Failed and Skipped runners, the localized format gets {0} = units to process
    /// and {1} = all units, so a format like "{0} of {1}" with 40 and 100 reads "40 of 100".
    /// Disabled and every other status show N/A instead.
    /// </summary>
    private string FormatNumberOfItemsToProcess(IMigrationStatus migrationStatus, string valueFormatLocKey)
    {
      switch (migrationStatus.Status)
      {
        case MigrationRunnerStatus.Finished:
        case MigrationRunnerStatus.Failed:
        case MigrationRunnerStatus.Skipped:
          var migrationSelectionDataFormat = LocalizationService.TranslateByKey(valueFormatLocKey);
          return string.Format(migrationSelectionDataFormat, migrationStatus.TotalToProcessUnitCount
            , migrationStatus.TotalUnitCount);

        default:
          return LocalizationService.TranslateByKey("MigrationReport_Common_NA");
      }
    }
  }
}
