/*
 * Builds the pending migration operations by running population pipelines over three areas in a
 * fixed order: the Core database items, then the Master database items, then file locations. Run
 * fetches the migration context and creates one storage-based disabler, then hands both to each
 * step; a step whose migration key is disabled logs a warning and is skipped without affecting the
 * others. Item steps write to the item operations storage and the locations step writes to the
 * file operations storage. Clear empties both of those storages.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateLocations;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
	/// <summary>
	/// An object used to perform population.
	/// </summary>
	public class PopulationManager : IPopulationManager
	{
		/// <summary>
		/// Every start, finish and skip message logged by this class carries this tag, which equals
		/// the class name.
		/// </summary>
		private const string LogTag = nameof(PopulationManager);

		[NotNull]
		private readonly ILogger logger;

		[NotNull]
		private readonly IPipelineService pipelineService;

		[NotNull]
		private IFileOperationsStorage FileOperationsStorage { get; }

		[NotNull]
		private IItemOperationsStorage ItemOperationsStorage { get; }

		[NotNull]
		private IMigrationDisablerFactory MigrationDisablerFactory { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PopulationManager" /> class.
		/// </summary>
		public PopulationManager()
			: this(
				ServiceLocator.ItemOperationsStorage,
				ServiceLocator.FileOperationsStorage,
				new MigrationDisablerFactory(),
				ServiceLocator.PipelineService,
				ServiceLocator.Logger)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PopulationManager"/> class.
		/// </summary>
		/// <param name="itemOperationsStorage">The item operations storage.</param>
		/// <param name="fileOperationsStorage">The file operations storage.</param>
		/// <param name="migrationDisablerFactory">The migration disabler factory.</param>
		/// <param name="pipelineService">The pipeline service.</param>
		/// <param name="logger">The logger.</param>
		public PopulationManager(
			[NotNull] IItemOperationsStorage itemOperationsStorage,
			[NotNull] IFileOperationsStorage fileOperationsStorage,
			[NotNull] IMigrationDisablerFactory migrationDisablerFactory,
			[NotNull] IPipelineService pipelineService,
			[NotNull] ILogger logger)
		{
			Assert.ArgumentNotNull(itemOperationsStorage, nameof(itemOperationsStorage));
			Assert.ArgumentNotNull(fileOperationsStorage, nameof(fileOperationsStorage));
			Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
			Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
			Assert.ArgumentNotNull(logger, nameof(logger));

			this.ItemOperationsStorage = itemOperationsStorage;
			this.FileOperationsStorage = fileOperationsStorage;
			this.MigrationDisablerFactory = migrationDisablerFactory;
			this.pipelineService = pipelineService;
			this.logger = logger;
		}

		/// <inheritdoc />
		public void Clear()
		{
			// Run never calls this, so operations written by an earlier run stay in both storages
			// until Clear is called.
			this.ItemOperationsStorage.DeleteAll();
			this.FileOperationsStorage.DeleteAll();
		}

		/// <inheritdoc />
		public void Run(
			[NotNull] IPopulationMigrationContextSource migrationContextSource, [NotNull] IPopulationStatusTracker statusTracker)
		{
			Assert.ArgumentNotNull(migrationContextSource, nameof(migrationContextSource));
			Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

			// One disabler is created per Run and shared by all three steps, so every step's check
			// goes through the same instance.
			var migrationDisabler = this.MigrationDisablerFactory.CreateStorageBasedDisabler();
			// The context is fetched only once here. With a source that builds the context on each
			// call, all three steps therefore see one context, and a build failure is thrown
			// before any step runs.
			var migrationContext = migrationContextSource.GetMigrationContext();

			// first - migrate Core DB
			this.PopulateCoreDatabase(migrationContext, migrationDisabler, statusTracker);

			// second - migrate Master DB
			this.PopulateMasterDatabase(migrationContext, migrationDisabler, statusTracker);

			// third - migrate Locations
			this.PopulateLocations(migrationContext, migrationDisabler, statusTracker);
		}

		private void NotifyPopulationStepPhase([NotNull] string step, bool started)
		{
			// For example, step "Locations" with started false logs "Population step finished:
			// Locations."
			string template = started ? "Population step started: {0}." : "Population step finished: {0}.";

			this.logger.InfoTagged(LogTag, template.FormatWith(step));
		}

		private void NotifyPopulationStepSkipped([NotNull] string step)
		{
			this.logger.WarnTagged(LogTag, $"Population step skipped, because it's disabled: {step}");
		}

		private void PopulateCoreDatabase(
			[NotNull] MigrationContext migrationContext,
			[NotNull] IMigrationDisabler migrationDisabler,
			[NotNull] IPopulationStatusTracker statusTracker)
		{
			// A disabled Core step only logs a warning and returns, so the Master and Locations
			// steps still run.
			if (migrationDisabler.IsDisabled(KnownMigrationKeys.CoreDbMigration))
			{
				this.NotifyPopulationStepSkipped("Core database");

				return;
			}

			this.NotifyPopulationStepPhase("Core database", true);
			// The source providers come first and the reference (Comparison) providers second. The
			// Core operations are written to the same item storage as the Master ones.
			var coreDbPopulateItemsArgs = new PopulateItemsArgs(
				migrationContext.Source.ItemInfoProviders.Core,
				migrationContext.Comparison.ItemInfoProviders.Core,
				this.ItemOperationsStorage,
				statusTracker);

			// Each step gets a fresh pipeline runner from the pipeline service. There is no
			// try/catch, so an exception skips the finished message and leaves Run before the
			// later steps start.
			PipelineRunners.RunPipeline(this.pipelineService).Population.PopulateItems(coreDbPopulateItemsArgs);
			this.NotifyPopulationStepPhase("Core database", false);
		}

		private void PopulateLocations(
			[NotNull] MigrationContext migrationContext,
			[NotNull] IMigrationDisabler migrationDisabler,
			[NotNull] IPopulationStatusTracker statusTracker)
		{
			// Locations are gated by the files migration key; there is no separate key for
			// locations.
			if (migrationDisabler.IsDisabled(KnownMigrationKeys.FilesMigration))
			{
				this.NotifyPopulationStepSkipped("Locations");

				return;
			}

			this.NotifyPopulationStepPhase("Locations", true);
			// Source locations come first and comparison locations second, and the results go to
			// the file operations storage, not the item storage.
			var filesPopulateLocationsArgs = new PopulateLocationsArgs(
				migrationContext.Source.Locations,
				migrationContext.Comparison.Locations,
				this.FileOperationsStorage,
				statusTracker);

			PipelineRunners.RunPipeline(this.pipelineService).Population.PopulateLocations(filesPopulateLocationsArgs);
			this.NotifyPopulationStepPhase("Locations", false);
		}

		private void PopulateMasterDatabase(
			[NotNull] MigrationContext migrationContext,
			[NotNull] IMigrationDisabler migrationDisabler,
			[NotNull] IPopulationStatusTracker statusTracker)
		{
			if (migrationDisabler.IsDisabled(KnownMigrationKeys.MasterDbMigration))
			{
				this.NotifyPopulationStepSkipped("Master database");

				return;
			}

			this.NotifyPopulationStepPhase("Master database", true);
			// The argument order matches the Core step. When the Core step also ran, this adds
			// Master operations to a storage that already holds the Core ones.
			var masterDbPopulateItemsArgs = new PopulateItemsArgs(
				migrationContext.Source.ItemInfoProviders.Master,
				migrationContext.Comparison.ItemInfoProviders.Master,
				this.ItemOperationsStorage,
				statusTracker);

			// If this pipeline throws, Run stops here, so the Locations step does not run.
			PipelineRunners.RunPipeline(this.pipelineService).Population.PopulateItems(masterDbPopulateItemsArgs);
			this.NotifyPopulationStepPhase("Master database", false);
		}
	}
}
