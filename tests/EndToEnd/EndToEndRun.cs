/*
 * Shared fixture that starts the program from a temporary program folder, seeds the instances,
 * stores them as the current migration, and builds the migration context from that record.
 * Population and migration are each wrapped in Lazy and run at most once per fixture. Tests that
 * read only the operations trigger population alone; reading Summary or Runners forces population
 * first and then migration. Dispose tears down the seeds and the program folder, then deletes the
 * report and each database file together with its SQLite journal files.
 */
namespace Sitecore.ExpressMigration.Tests.EndToEnd
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Sitecore.ExpressMigration.Core;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Database.SqlServer;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.Migration;
  using Sitecore.ExpressMigration.Core.Migration.Context;
  using Sitecore.ExpressMigration.Core.Migration.Runners;
  using Sitecore.ExpressMigration.Core.Migration.Status;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Core.Population;
  using Sitecore.ExpressMigration.Stubs.SqlServer;
  using Sitecore.ExpressMigration.Tests.Start;
  using Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common;

  /// <summary>
  /// One run of the program's jobs over <see cref="SeedInstances"/>, through the objects of the shipped App.config
  /// with the SQL Server stand-in's include: the migration context, then (on first use) the population and then the
  /// migration of what the selection steps would queue: every new, modified or deleted master item, the new core item
  /// (preselected in the core step's item tree and flushed as the step flushes it), and the site's files.
  /// </summary>
  public sealed class EndToEndRun : IDisposable
  {
    /// <summary>
    /// Written relative to the root with forward slashes, because Migrate turns each stored path's
    /// backslashes into forward slashes and trims the leading slash before comparing.
    /// </summary>
    public static readonly string[] QueuedFiles = { "layouts/Home.aspx", "css/site.css", "old.txt" };

    private readonly ProgramFolder program = new ProgramFolder();

    private readonly Lazy<Tuple<List<ItemOperation>, List<FileOperation>>> population;

    private readonly Lazy<Tuple<IMigrationSummary, List<IMigrationRunnerInfo>>> migration;

    private readonly SqliteSqlServerConnectionFactory connections;

    public EndToEndRun()
    {
      // The include must be added before Start so the started factory picks it up; the cast below
      // throws if the configured connection factory is of another type.
      this.program.AddIncludeFromOutput("SqlServerStandIn.config");
      this.Factory = this.program.Start();
      this.Locator = ServiceLocator.Container;
      // Kept to map database names to their files for deletion in Dispose.
      this.connections = (SqliteSqlServerConnectionFactory)this.Factory.CreateObject<ISqlServerConnectionFactory>("dataProviders/sqlServerConnectionFactory");
      this.Seed = new SeedInstances(this.Providers);

      // The seeded instances and comparison use are stored before the context is built from the
      // record, so the context includes the comparison instance.
      var stored = ServiceLocator.MigrationStorage.GetOrCreateMigration();
      stored.SourceInstanceInfo = this.Seed.Instances[SeedInstances.Source];
      stored.TargetInstanceInfo = this.Seed.Instances[SeedInstances.Target];
      stored.ComparisonInstanceInfo = this.Seed.Instances[SeedInstances.Comparison];
      stored.UseComparisonInstance = true;
      ServiceLocator.MigrationStorage.SaveMigration(stored);
      this.Context = new MigrationContextBuilder().BuildMigrationContext(stored);

      // Lazy's default thread-safety mode runs each job only once, even if several threads read it
      // at the same time.
      this.population = new Lazy<Tuple<List<ItemOperation>, List<FileOperation>>>(this.Populate);
      this.migration = new Lazy<Tuple<IMigrationSummary, List<IMigrationRunnerInfo>>>(this.Migrate);
    }

    public IFactory Factory { get; }

    public IServiceLocator Locator { get; }

    public SeedInstances Seed { get; }

    public MigrationContext Context { get; }

    /// <summary>
    /// Resolved from the factory on each read, not cached.
    /// </summary>
    public IDataProviderFactory Providers => this.Factory.CreateObject<IDataProviderFactory>("dataProviders/dataProviderFactory");

    /// <summary>
    /// The item and file operations the population stored, as they were before the migration.
    /// </summary>
    public List<ItemOperation> ItemOperations => this.population.Value.Item1;

    public List<FileOperation> FileOperations => this.population.Value.Item2;

    public IMigrationSummary Summary => this.migration.Value.Item1;

    public List<IMigrationRunnerInfo> Runners => this.migration.Value.Item2;

    public void Dispose()
    {
      this.Seed.Dispose();
      this.program.Dispose();
      // The report is deleted only when migration ran; reading Summary otherwise would start the
      // migration during disposal.
      if (this.migration.IsValueCreated)
      {
        File.Delete(this.Summary.ReportFilePath);
      }

      // Each database file plus its "-wal" and "-shm" files. An IOException, such as a file still
      // held open, is swallowed so the rest of the cleanup continues.
      foreach (var file in this.Seed.DatabaseNames.Select(this.connections.GetDatabaseFile).SelectMany(f => new[] { f, f + "-wal", f + "-shm" }))
      {
        try
        {
          File.Delete(file);
        }
        catch (IOException)
        {
        }
      }
    }

    private Tuple<List<ItemOperation>, List<FileOperation>> Populate()
    {
      var manager = new PopulationManager(this.Factory.CreateObject<IPluginManager>("pluginManager"));
      manager.Clear();
      manager.Run(new FixedPopulationMigrationContextSource(this.Context), new PopulationStatusTrackerFactory().Create());

      // Core operations come first, then master, each in the order its storage returns them.
      var items = ServiceLocator.ItemOperationsStorage.GetAllLazy("core").Concat(ServiceLocator.ItemOperationsStorage.GetAllLazy("master")).ToList();
      return Tuple.Create(items, ServiceLocator.FileOperationsStorage.GetAllLazy().ToList());
    }

    private Tuple<IMigrationSummary, List<IMigrationRunnerInfo>> Migrate()
    {
      // The population runs first: the selection works on what it stored.
      _ = this.population.Value;
      // Every master operation whose state is not Equal is queued, which means new, modified and
      // deleted items.
      var items = ServiceLocator.ItemOperationsStorage.GetAllLazy("master").Where(o => o.ModificationState != Sitecore.ExpressMigration.Core.Data.ModificationState.Equal).ToList();
      // Example: a stored "\css\site.css" becomes "css/site.css" and matches QueuedFiles.
      var files = ServiceLocator.FileOperationsStorage.GetAllLazy().Where(o => QueuedFiles.Contains(o.Path.Replace('\\', '/').TrimStart('/'))).ToList();
      // The core selection tree is built from the stored core operations; .Result blocks until the
      // data source is ready.
      var coreTree = new DatabaseSelectionTreeDataSourceFactory().CreateDataSourceAsync(ServiceLocator.ItemOperationsStorage.GetAllLazy("core")).Result;
      var converter = new ItemOperationInfoReader();
      // Only selections that differ from their stored state are written back, each converted to an
      // operation state.
      ServiceLocator.ItemOperationsStorage.UpdateState(coreTree.GetChangedSelections().Select(c => new OperationStateUpdate(c.Id, converter.GetOperationState(c.IsSelectedNew))));
      // The states are set on these in-memory objects and then saved by the UpdateState calls
      // below; the migration manager receives only the context, not these lists.
      items.ForEach(o => o.State = OperationState.Queued);
      files.ForEach(o => o.State = OperationState.Queued);
      ServiceLocator.ItemOperationsStorage.UpdateState(items.Select(OperationStateUpdate.FromOperation));
      ServiceLocator.FileOperationsStorage.UpdateState(files.Select(OperationStateUpdate.FromOperation));

      var manager = this.Factory.CreateObject<IMigrationManagerFactory>("migration/managerFactory").CreateMigrationManager(this.Context, new MessagesCollectorFactory(), true);
      // Runs synchronously to the end; runner info is read afterwards from the same manager.
      var summary = manager.RunMigration();
      return Tuple.Create(summary, manager.GetMigrationRunnerInfo().ToList());
    }

    /// <summary>
    /// Stands in for the migration step's collector of runner messages, which posts them to the WPF dispatcher.
    /// </summary>
    private class MessagesCollectorFactory : IMigrationMessagesCollectorFactory, IMigrationMessagesCollector
    {
      private readonly List<string> messages = new List<string>();

      public IReadOnlyList<string> Messages => this.messages;

      /// <summary>
      /// Returns a new collector on each call, so collectors never share messages and this
      /// instance's own list stays empty.
      /// </summary>
      public IMigrationMessagesCollector Create() => new MessagesCollectorFactory();

      public void Add(string newMessage)
      {
        // The lock keeps adds from concurrent callers from interleaving in the list.
        lock (this.messages)
        {
          this.messages.Add(newMessage);
        }
      }
    }
  }
}
