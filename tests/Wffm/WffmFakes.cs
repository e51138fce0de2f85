namespace Sitecore.ExpressMigration.Tests.Wffm
{
  using System;
  using System.Collections.Generic;
  using System.Xml;
  using Sitecore.ExpressMigration.Core;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Migration.Reporting;
  using Sitecore.ExpressMigration.Core.Migration.Status;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Core.Plugin.Persistence;
  using Sitecore.ExpressMigration.Wffm.Database;
  using Sitecore.ExpressMigration.Wffm.Database.SqlServer;
  using Sitecore.ExpressMigration.Wffm.Extensions;

  /// <summary>
  /// The plugin repository a test gives the program's plugin manager: the plugin over the sites under test (set
  /// before the factory creates the manager; tests that start the program run one at a time).
  /// </summary>
  public class WffmSitesPluginRepository : IPluginRepository
  {
    public static WffmSites Sites { get; set; }

    public IReadOnlyCollection<IModulePlugin> LoadPlugins() => new IModulePlugin[] { Sites.CreatePlugin() };
  }

  /// <summary>
  /// The plugin's own provider factory, except that the target forms database is reached through the SQL Server
  /// stand-in: FormDataProviderFactory creates its SQL Server connections itself.
  /// </summary>
  public class StandInTargetFormDataProviderFactory : IFormDataProviderFactory
  {
    private readonly FormDataProviderFactory sourceFactory;

    private readonly IDbQueryRunnerFactory runnerFactory;

    private readonly IDbConnectionFactory connections;

    private readonly IBulkInsertFactory bulkInsertFactory;

    public StandInTargetFormDataProviderFactory(IDbQueryRunnerFactory runnerFactory, IDbConnectionFactory connections, IBulkInsertFactory bulkInsertFactory)
    {
      this.sourceFactory = new FormDataProviderFactory(runnerFactory, bulkInsertFactory, new SqLiteConnectionStringTuner());
      this.runnerFactory = runnerFactory;
      this.connections = connections;
      this.bulkInsertFactory = bulkInsertFactory;
    }

    public ISourceFormDataProvider CreateSourceFormDataProvider(MigrationContext context, IPluginPersistentState persistentState)
    {
      return this.sourceFactory.CreateSourceFormDataProvider(context, persistentState);
    }

    public ITargetFormDataProvider CreateTargetFormDataProvider(MigrationContext context, IPluginPersistentState persistentState)
    {
      var connectionString = persistentState.GetTargetConnectionString();
      return new SqlServerWffm82DataProvider(this.runnerFactory.CreateRunner(connectionString, this.connections), this.bulkInsertFactory.CreateBulkInsert(connectionString));
    }
  }

  /// <summary>
  /// The web-forms jobs never read an instance's configuration.
  /// </summary>
  internal class UnusedConfigurationBuilder : IConfigurationBuilder
  {
    public XmlDocument BuildConfiguration(IReadOnlyLocationProvider locationProvider) => throw new NotSupportedException();
  }

  internal class UnusedRunnerFactory : IDbQueryRunnerFactory
  {
    public IDbQueryRunner CreateRunner(string connectionString, IDbConnectionFactory connectionFactory) => throw new NotSupportedException();
  }

  internal class UnusedBulkInsertFactory : IBulkInsertFactory
  {
    public IBulkInsert CreateBulkInsert(string connectionString) => throw new NotSupportedException();
  }

  internal class RecordingStatusWriter : IMigrationStatusWriter
  {
    public ulong Processed { get; private set; }

    public List<Exception> Failures { get; } = new List<Exception>();

    public void AddMessage(string message)
    {
    }

    public void IncreaseAnalyzedCount(uint value)
    {
    }

    public void IncreaseFailedUnitCount(uint value, Exception exception) => this.Failures.Add(exception);

    public void IncreaseProcessedUnitCount(uint value) => this.Processed += value;

    public void SetAnalyzingFinished()
    {
    }

    public void SetAnalyzingStarted()
    {
    }

    public void SetDisabled()
    {
    }

    public void SetSkipped(string explanation)
    {
    }

    public void SetTotalToProcessUnitCount(ulong value)
    {
    }

    public void SetTotalUnitCount(ulong value)
    {
    }
  }

  internal class RecordingReport : IMigrationReportDataAppender
  {
    public Dictionary<string, RecordingSection> Sections { get; } = new Dictionary<string, RecordingSection>();

    public void AddResultsData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular)
    {
    }

    public void AddSelectionData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular)
    {
    }

    public IReportSectionDataAppender AddSettingsSection(string name) => this.Sections[name] = new RecordingSection();
  }

  internal class RecordingSection : IReportSectionDataAppender
  {
    public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();

    public void AddData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular) => this.Data[name] = value;
  }
}
