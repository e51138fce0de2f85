/*
 * Builds a MigrationManager by turning each metadata entry into a runner context. Each context
 * holds a runner made by the entry's own runner factory, plus a status and a persistent state
 * keyed by the entry's migration key; all runners share one disabler. A failure inside runner
 * initialization is logged and recorded as Failed rather than thrown, so that entry still yields a
 * context and the manager later skips queued runners. Contexts are built either sequentially or in
 * parallel, and both paths keep the metadata order.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
  using System.Collections.Generic;
  using System.Linq;
  using Configuration;
  using Disabler;
  using Diagnostics;
  using Globalization;
  using Metadata;
  using Runners;
  using Status;

  public class MigrationManagerFactory : IMigrationManagerFactory
  {
    private readonly ILocalizationService localizationService;

    private readonly ILogger logger;

    /// <summary>
    /// Fills the disabler factory, localization service and logger from a new
    /// MigrationDisablerFactory and the ServiceLocator.
    /// </summary>
    public MigrationManagerFactory(IMigrationRunnerContextFactory runnerContextFactory, IMigrationStatusFactory statusFactory, IMigrationRunnerPersistentStateFactory runnerPersistentStateFactory, IMigrationMetadataSource migrationMetadataSource, IMigrationSummaryBuilder migrationSummaryBuilder)
      : this(runnerContextFactory, statusFactory, runnerPersistentStateFactory, migrationMetadataSource, migrationSummaryBuilder, new MigrationDisablerFactory(), ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public MigrationManagerFactory(IMigrationRunnerContextFactory runnerContextFactory, IMigrationStatusFactory statusFactory, IMigrationRunnerPersistentStateFactory runnerPersistentStateFactory, IMigrationMetadataSource migrationMetadataSource, IMigrationSummaryBuilder migrationSummaryBuilder, IMigrationDisablerFactory migrationDisablerFactory, ILocalizationService localizationService, ILogger logger)
    {
      Assert.ArgumentNotNull(runnerContextFactory, nameof(runnerContextFactory));
      Assert.ArgumentNotNull(statusFactory, nameof(statusFactory));
      Assert.ArgumentNotNull(runnerPersistentStateFactory, nameof(runnerPersistentStateFactory));
      Assert.ArgumentNotNull(migrationMetadataSource, nameof(migrationMetadataSource));
      Assert.ArgumentNotNull(migrationSummaryBuilder, nameof(migrationSummaryBuilder));
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.RunnerContextFactory = runnerContextFactory;
      this.StatusFactory = statusFactory;
      this.RunnerPersistentStateFactory = runnerPersistentStateFactory;
      this.MigrationMetadataSource = migrationMetadataSource;
      this.MigrationSummaryBuilder = migrationSummaryBuilder;
      this.MigrationDisablerFactory = migrationDisablerFactory;
      this.localizationService = localizationService;
      this.logger = logger;
    }

    private IMigrationDisablerFactory MigrationDisablerFactory { get; }

    private IMigrationMetadataSource MigrationMetadataSource { get; }

    private IMigrationSummaryBuilder MigrationSummaryBuilder { get; }

    private IMigrationRunnerContextFactory RunnerContextFactory { get; }

    private IMigrationRunnerPersistentStateFactory RunnerPersistentStateFactory { get; }

    private IMigrationStatusFactory StatusFactory { get; }

    public IMigrationManager CreateMigrationManager(MigrationContext migrationContext, IMigrationMessagesCollectorFactory messagesCollectorFactory, bool initializeConcurrently)
    {
      Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
      Assert.ArgumentNotNull(messagesCollectorFactory, nameof(messagesCollectorFactory));

      // Every runner is created and initialized here, before the manager exists; the manager only
      // runs the resulting contexts.
      var runnerContexts = this.CreateRunnerContexts(migrationContext, messagesCollectorFactory, initializeConcurrently);
      return new MigrationManager(runnerContexts, this.MigrationSummaryBuilder, this.localizationService);
    }

    /// <summary>
    /// Returns a materialized list, so each runner is created and initialized once however often
    /// the result is enumerated.
    /// </summary>
    private IEnumerable<IMigrationRunnerContext> CreateRunnerContexts(MigrationContext migrationContext, IMigrationMessagesCollectorFactory messagesCollectorFactory, bool initializeConcurrently)
    {
      //migration disabler is common for all migration runners, so it uses it's own facory by design
      var migrationDisabler = this.MigrationDisablerFactory.CreateStorageBasedDisabler();
      // The per-entry builder captures the shared disabler, the migration context and the
      // collector factory; when initializeConcurrently is set it runs on several threads at once.
      var contextCreationFunc = new System.Func<IMigrationMetadata, IMigrationRunnerContext>(meta =>
      {
        var runnerKey = meta.MigrationKey;
        // Runner, status and state are created outside the try, so an exception from any of these
        // factories propagates out of this method instead of being recorded on a status.
        var runner = meta.MigrationRunnerFactory.CreateMigrationRunner(migrationContext);
        var status = this.StatusFactory.CreateMigrationStatus(runnerKey, messagesCollectorFactory);
        var state = this.RunnerPersistentStateFactory.CreateRunnerPersistentState(runnerKey);
        try
        {
          runner.Initialize(status, state, migrationDisabler);
        }
        catch (System.Exception ex)
        {
          this.logger.Error($"Error during MigrationRunner initialization. Key: {meta.MigrationKey}", ex);
          // Marking both status and persistent state Failed lets RunMigration see the failure up
          // front and skip queued runners instead of running them.
          status.SetStatus(MigrationRunnerStatus.Failed);
          status.AddMessage(ex.ToString());
          state.Status = MigrationRunnerStatus.Failed;
        }

        return this.RunnerContextFactory.CreateMigrationRunnerContext(runner, status, state);
      });

      var query = this.MigrationMetadataSource.MigrationMetadata;
      if (initializeConcurrently)
      {
        // AsOrdered keeps the output in metadata order even though initialization runs in
        // parallel, which matters because the manager runs and skips contexts in that order; an
        // exception escaping the delegate surfaces wrapped in an AggregateException.
        return query.AsParallel().AsOrdered().Select(contextCreationFunc).ToList();
      }

      // Sequential path: entries are initialized one after another in metadata order.
      return query.Select(contextCreationFunc).ToList();
    }
  }
}
