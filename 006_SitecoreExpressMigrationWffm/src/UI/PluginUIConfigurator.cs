/*
 * Builds the wizard's configuration requests for the source and target form databases, and writes
 * the answers back to the plugin state through SaveValueTo callbacks. Requests are produced only
 * when both the source and the target version support a standalone database. The source group
 * pairs a database type choice with a connection string. That string is checked by a switching
 * validator, which follows the chosen type at validation time. The target group accepts only a SQL
 * Server connection string. The validators and localization come from injected services, with
 * concrete defaults supplied by the parameterless constructor.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wffm.Extensions;
using Sitecore.ExpressMigration.Wffm.Services;
using Sitecore.ExpressMigration.Wffm.Versioning;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Wffm.UI
{
  public class PluginUIConfigurator : IPluginUIConfigurator
  {
    private ICommonRequestValidators CommonValidators { get; }
    private ILocalizationService PluginLocalizationService { get; }
    private IWffmVersionInfoRepository VersionInfoRepo { get; }
    private IWffmValidators WffmValidators { get; }

    /// <summary>
    /// Wires the concrete validators, the version repository and the plugin's shared localization
    /// service.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public PluginUIConfigurator()
      : this(
        new CommonRequestValidators(),
        new WffmValidators(),
        new WffmVersionInfoRepository(),
        WffmServiceLocator.WffmLocalizationService)
    {
    }

    public PluginUIConfigurator(
      ICommonRequestValidators commonValidators,
      IWffmValidators wffmValidators,
      IWffmVersionInfoRepository versionInfoRepo,
      ILocalizationService pluginLocalization)
    {
      Assert.ArgumentNotNull(commonValidators, nameof(commonValidators));
      Assert.ArgumentNotNull(wffmValidators, nameof(wffmValidators));
      Assert.ArgumentNotNull(versionInfoRepo, nameof(versionInfoRepo));
      Assert.ArgumentNotNull(pluginLocalization, nameof(pluginLocalization));

      CommonValidators = commonValidators;
      WffmValidators = wffmValidators;
      VersionInfoRepo = versionInfoRepo;
      PluginLocalizationService = pluginLocalization;
    }

    /// <summary>
    /// Keyed by type so PickDbTypeOrNull can map a stored type back to the option instance shown in
    /// the list.
    /// </summary>
    private static IDictionary<DatabaseType, DatabaseTypeOption> GetDatabaseTypeOptions()
    {
      return new Dictionary<DatabaseType, DatabaseTypeOption>
      {
        { DatabaseType.SqlServer, new DatabaseTypeOption(DatabaseType.SqlServer, "SQL Server") },
        { DatabaseType.Sqlite, new DatabaseTypeOption(DatabaseType.Sqlite, "SQLite") }
      };
    }

    /// <summary>
    /// A null stored type leaves no option preselected; a type missing from the dictionary makes
    /// the indexer throw KeyNotFoundException.
    /// </summary>
    private static DatabaseTypeOption PickDbTypeOrNull(
      DatabaseType? type,
      IDictionary<DatabaseType, DatabaseTypeOption> allOptions)
    {
      if (type.HasValue)
      {
        return allOptions[type.Value];
      }

      return null;
    }

    /// <summary>
    /// This is an iterator, so the argument and version asserts run only when the caller starts
    /// enumerating, not when the method is called.
    /// </summary>
    public IEnumerable<IUserDataRequest> CreateConfigurationRequests(
      IPluginPersistentState state,
      MigrationContext migrationContext)
    {
      Assert.ArgumentNotNull(state, nameof(state));

      Assert.IsNotNull(state.SourceVersion, "Source version should be already specified.");
      var sourceVersionInfo = VersionInfoRepo.FindWffmVersionInfo(state.SourceVersion);
      Assert.IsNotNull(state.TargetVersion, "Target version should be already specified.");
      var targetVersionInfo = VersionInfoRepo.FindWffmVersionInfo(state.TargetVersion);

      // If either side lacks standalone database support the sequence is empty and no database
      // questions are asked.
      if (!sourceVersionInfo.IsStandaloneDatabaseSupported || !targetVersionInfo.IsStandaloneDatabaseSupported)
      {
        yield break;
      }

      var locService = PluginLocalizationService;
      var dbTypeOptions = GetDatabaseTypeOptions();

      // Declared before the groups so ToVar can capture the option request; array elements are
      // evaluated left to right, so it is assigned before the connection string's validator reads
      // it.
      OptionRequest<DatabaseTypeOption> dbTypeRequest;
      yield return new GroupWithLabel(RequestText.Loc("SectionTitle_Source_Instance", locService))
        .WithInner(new IUserDataRequest[]
        {
          new OptionRequest<DatabaseTypeOption>(
              RequestText.Loc("Option_DatabaseType", locService),
              dbTypeOptions.Values,
              PickDbTypeOrNull(state.GetSourceDatabaseType(), dbTypeOptions))
            .ToVar(out dbTypeRequest)
            .SaveValueTo((DatabaseTypeOption dbType) => state.SetSourceDatabaseType(dbType?.Type))
            .WithValidator(CommonValidators.OptionShouldBeChosen()),
          new StringRequest(RequestText.Loc("Option_ConnectionString", locService), state.GetSourceConnectionString())
            .SaveValueTo((string connStr) => state.SetSourceConnectionString(connStr))
            .WithValidator(WffmValidators.SwitchingConnectionStringValidator(
              CommonValidators.SqlServerConnectionString(true),
              WffmValidators.CreateTunedSqLiteConnectionStringValidator(
                ((IKeyLocationProvider)migrationContext.Source.Locations.Default).RootFolder,
                locService),
              dbTypeRequest))
        });

      // The read-only label explains why the target side offers no database type choice and
      // validates the string as SQL Server only.
      yield return new GroupWithLabel(RequestText.Loc("SectionTitle_Target_Instance", locService))
        .WithInner(new IUserDataRequest[]
        {
          new LabelBlock(RequestText.Loc("Label_SqlServerOnlyForTarget", locService))
            .WithBehaviorReadOnly(true),
          new StringRequest(RequestText.Loc("Option_ConnectionString", locService), state.GetTargetConnectionString())
            .SaveValueTo((string connStr) => state.SetTargetConnectionString(connStr))
            .WithValidator(CommonValidators.SqlServerConnectionString(true))
        });
    }
  }
}
