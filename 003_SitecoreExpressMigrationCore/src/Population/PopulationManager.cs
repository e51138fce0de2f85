/*
 * Runs population: it gets a migration context, calls the plugin before-hook, then runs three
 * steps in a fixed order: core items, master items, then locations. Last it calls the after-hook.
 * Each step is skipped with a warning if the storage-based disabler reports its migration key as
 * disabled. Otherwise it builds pipeline args from the source and comparison sides of the context,
 * the matching operations storage and the shared status tracker, and runs the matching population
 * pipeline. Both item steps share one item operations storage. Clear empties both operation
 * storages.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateLocations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Plugin;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.ExpressMigration.Core.Population
{
    public class PopulationManager : IPopulationManager
    {
        private const string LogTag = nameof(PopulationManager);

        private readonly ILogger logger;
        private readonly IPipelineService pipelineService;

        private IFileOperationsStorage FileOperationsStorage { get; }

        private IItemOperationsStorage ItemOperationsStorage { get; }

        private IMigrationDisablerFactory MigrationDisablerFactory { get; }

        private IPluginManager PluginManager { get; }

        /// <summary>
        /// Fills every other dependency from ServiceLocator and a new MigrationDisablerFactory.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public PopulationManager(IPluginManager pluginManager)
            : this(
                   pluginManager,
                   new MigrationDisablerFactory(),
                   ServiceLocator.ItemOperationsStorage,
                   ServiceLocator.FileOperationsStorage,
                   ServiceLocator.PipelineService,
                   ServiceLocator.Logger)
        {
        }

        public PopulationManager(
            IPluginManager pluginManager,
            IMigrationDisablerFactory migrationDisablerFactory,
            IItemOperationsStorage itemOperationsStorage,
            IFileOperationsStorage fileOperationsStorage,
            IPipelineService pipelineService,
            ILogger logger)
        {
            Assert.ArgumentNotNull(pluginManager, nameof(pluginManager));
            Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
            Assert.ArgumentNotNull(itemOperationsStorage, nameof(itemOperationsStorage));
            Assert.ArgumentNotNull(fileOperationsStorage, nameof(fileOperationsStorage));
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
            Assert.ArgumentNotNull(logger, nameof(logger));

            this.PluginManager = pluginManager;
            this.MigrationDisablerFactory = migrationDisablerFactory;
            this.ItemOperationsStorage = itemOperationsStorage;
            this.FileOperationsStorage = fileOperationsStorage;
            this.pipelineService = pipelineService;
            this.logger = logger;
        }

        /// <summary>
        /// Deletes the stored item operations and then the stored file operations; the migration
        /// context and disabler are not touched.
        /// </summary>
        public void Clear()
        {
            this.ItemOperationsStorage.DeleteAll();
            this.FileOperationsStorage.DeleteAll();
        }

        /// <summary>
        /// Nothing here catches exceptions, so a step that throws ends the run and
        /// OnAfterPopulation is not called.
        /// </summary>
        public void Run(IPopulationMigrationContextSource migrationContextSource, IPopulationStatusTracker statusTracker)
        {
            Assert.ArgumentNotNull(migrationContextSource, nameof(migrationContextSource));
            Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

            // A new disabler is built on each run, so each run checks which keys are disabled
            // afresh.
            var migrationDisabler = this.MigrationDisablerFactory.CreateStorageBasedDisabler();
            var migrationContext = migrationContextSource.GetMigrationContext();

            // The before-hook gets the context and tracker before any step runs; the after-hook
            // only gets the tracker.
            this.PluginManager.OnBeforePopulation(migrationContext, statusTracker);

            this.PopulateCoreDatabase(migrationContext, migrationDisabler, statusTracker);
            this.PopulateMasterDatabase(migrationContext, migrationDisabler, statusTracker);
            this.PopulateLocations(migrationContext, migrationDisabler, statusTracker);

            this.PluginManager.OnAfterPopulation(statusTracker);
        }

        /// <summary>
        /// For example, step "Locations" with started true logs "Population step started:
        /// Locations." at info level under the PopulationManager tag.
        /// </summary>
        private void NotifyPopulationStepPhase(string step, bool started)
        {
            string messageTemplate = started
                ? "Population step started: {0}."
                : "Population step finished: {0}.";

            this.logger.InfoTagged(LogTag, messageTemplate.FormatWith(step));
        }

        /// <summary>
        /// Logged as a warning so that skipped steps stand out from normal progress messages.
        /// </summary>
        private void NotifyPopulationStepSkipped(string step)
        {
            this.logger.WarnTagged(LogTag, $"Population step skipped, because it's disabled: {step}");
        }

        /// <summary>
        /// The core step is controlled by the CoreDbMigration key and compares the Core item info
        /// providers of the source and the comparison.
        /// </summary>
        private void PopulateCoreDatabase(MigrationContext migrationContext, IMigrationDisabler migrationDisabler, IPopulationStatusTracker statusTracker)
        {
            var migrationKey = KnownMigrationKeys.CoreDbMigration;
            var step = "Core database";

            if (migrationDisabler.IsDisabled(migrationKey))
            {
                this.NotifyPopulationStepSkipped(step);
                return;
            }

            this.NotifyPopulationStepPhase(step, true);

            var populateItemsArgs = new PopulateItemsArgs(
                migrationContext.Source.ItemInfoProviders.Core,
                migrationContext.Comparison.ItemInfoProviders.Core,
                this.ItemOperationsStorage,
                statusTracker);
            // The pipeline receives ItemOperationsStorage and the status tracker through the args,
            // not through this class.
            PipelineRunners
                .RunPipeline(this.pipelineService)
                .Population
                .PopulateItems(populateItemsArgs);

            this.NotifyPopulationStepPhase(step, false);
        }

        /// <summary>
        /// Locations are controlled by the FilesMigration key, not a key of their own. They use
        /// FileOperationsStorage instead of the item storage.
        /// </summary>
        private void PopulateLocations(MigrationContext migrationContext, IMigrationDisabler migrationDisabler, IPopulationStatusTracker statusTracker)
        {
            var migrationKey = KnownMigrationKeys.FilesMigration;
            var step = "Locations";

            if (migrationDisabler.IsDisabled(migrationKey))
            {
                this.NotifyPopulationStepSkipped(step);
                return;
            }

            this.NotifyPopulationStepPhase(step, true);

            var populateLocationsArgs = new PopulateLocationsArgs(
                migrationContext.Source.Locations,
                migrationContext.Comparison.Locations,
                this.FileOperationsStorage,
                statusTracker);
            PipelineRunners
                .RunPipeline(this.pipelineService)
                .Population
                .PopulateLocations(populateLocationsArgs);

            this.NotifyPopulationStepPhase(step, false);
        }

        /// <summary>
        /// Same flow as the core step, but keyed by MasterDbMigration and using the Master
        /// providers. The item operations storage is the same one the core step uses.
        /// </summary>
        private void PopulateMasterDatabase(MigrationContext migrationContext, IMigrationDisabler migrationDisabler, IPopulationStatusTracker statusTracker)
        {
            var migrationKey = KnownMigrationKeys.MasterDbMigration;
            var step = "Master database";

            if (migrationDisabler.IsDisabled(migrationKey))
            {
                this.NotifyPopulationStepSkipped(step);
                return;
            }

            this.NotifyPopulationStepPhase(step, true);

            var populateItemsArgs = new PopulateItemsArgs(
                migrationContext.Source.ItemInfoProviders.Master,
                migrationContext.Comparison.ItemInfoProviders.Master,
                this.ItemOperationsStorage,
                statusTracker);
            PipelineRunners
                .RunPipeline(this.pipelineService)
                .Population
                .PopulateItems(populateItemsArgs);

            this.NotifyPopulationStepPhase(step, false);
        }
    }
}
