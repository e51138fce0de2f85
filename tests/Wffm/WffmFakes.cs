/*
 * Test doubles for the web-forms plugin tests. A repository hands the plugin manager one
 * WffmPlugin. A configuration builder and two database factories throw NotSupportedException if a
 * job reaches them, so an unexpected call fails the test instead of returning a default. The
 * remaining classes are recorders that keep what a runner or a report writes, so tests can assert
 * on it: RecordingStatusWriter keeps processed counts and failure exceptions, and RecordingReport
 * keeps settings sections by name, each holding name and value pairs.
 */
namespace Sitecore.ExpressMigration.Tests.Wffm
{
  using System;
  using System.Collections.Generic;
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Migration.Reporting;
  using Sitecore.ExpressMigration.Core.Migration.Status;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Wffm;

  /// <summary>
  /// The plugin repository a test gives the program's plugin manager: it creates the plugin as PluginRepository
  /// creates each plugin type of a plugins\*.dll, which can't be scanned under Mono (its exported validators derive
  /// from WPF-typed wizard classes).
  /// </summary>
  public class WffmPluginRepository : IPluginRepository
  {
    /// <summary>
    /// Each call returns a new array holding a new plugin instance.
    /// </summary>
    public IReadOnlyCollection<IModulePlugin> LoadPlugins() => new IModulePlugin[] { new WffmPlugin() };
  }

  /// <summary>
  /// The web-forms jobs never read an instance's configuration.
  /// </summary>
  internal class UnusedConfigurationBuilder : IConfigurationBuilder
  {
    public XmlDocument BuildConfiguration(IReadOnlyLocationProvider locationProvider) => throw new NotSupportedException();
  }

  /// <summary>
  /// Like the configuration builder above, these factories throw on any call, so a job that tries
  /// to reach a database through them fails the test.
  /// </summary>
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

    /// <summary>
    /// Only the exception is kept and the count is ignored, so Failures.Count counts calls, not
    /// failed units.
    /// </summary>
    public void IncreaseFailedUnitCount(uint value, Exception exception) => this.Failures.Add(exception);

    /// <summary>
    /// Increments are summed, so two calls with 1 give a Processed of 2.
    /// </summary>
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

    /// <summary>
    /// Results and selection data are discarded; only settings sections are recorded.
    /// </summary>
    public void AddResultsData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular)
    {
    }

    public void AddSelectionData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular)
    {
    }

    /// <summary>
    /// Indexer assignment means a second section with the same name replaces the first, and the new
    /// section is returned to the caller to fill.
    /// </summary>
    public IReportSectionDataAppender AddSettingsSection(string name) => this.Sections[name] = new RecordingSection();
  }

  internal class RecordingSection : IReportSectionDataAppender
  {
    public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();

    /// <summary>
    /// A repeated name overwrites the earlier value.
    /// </summary>
    public void AddData(string name, string value, ReportEntryKind kind = ReportEntryKind.Regular) => this.Data[name] = value;
  }
}
