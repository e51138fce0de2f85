/*
 * Drives all loaded plugins through the migration and population runs. Plugins are loaded once,
 * lazily; OnBeforeMigration and OnBeforePopulation build worker lists from plugins whose stored
 * state has migration enabled, the file and item hooks pass each operation through those workers
 * in plugin order, and the after and report hooks finish up and clear the lists. Migration calls
 * go OnBeforeMigration, the file and item hooks, OnAfterMigration, then OnAppendMigrationReport;
 * population goes OnBeforePopulation, its hooks, then OnAfterPopulation. The worker lists are
 * plain instance state with no locking.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Reporting;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Core.Population;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    [SuppressMessage(
         "Microsoft.Maintainability", 
         "CA1506:AvoidExcessiveClassCoupling", 
         Justification = "Need to collaborate with a huge amount of various stuff to perform migration/population process.")]
    public class PluginManager : IPluginManager
    {
        #region Inner classes

        /// <summary>
        /// Pairs a migration worker with the plugin that created it, so the report can show the
        /// plugin's title and whether its after-migration step failed.
        /// </summary>
        private class MigrationWorkerWrapper
        {
            #region Properties

            /// <summary>
            /// Set only in OnAfterMigration, when the worker's OnAfterMigration throws; until then
            /// it stays false.
            /// </summary>
            public bool Failed { get; set; }

            public IModulePlugin Plugin { get; }

            public IMigrationModuleWorker Worker { get; }

            #endregion

            #region [Cnsr] MigrationWorkerWrapper()

            public MigrationWorkerWrapper(IMigrationModuleWorker worker, IModulePlugin plugin)
            {
                Worker = worker;
                Plugin = plugin;
            }

            #endregion
        }

        #endregion

        #region [Fld] Allplugins

        /// <summary>
        /// ExecutionAndPublication makes the folder scan and plugin creation run once even when
        /// several threads first read AllPlugins together; every caller then shares the same
        /// collection.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<IModulePlugin>> allPluginsLazy;

        public IReadOnlyCollection<IModulePlugin> AllPlugins
        {
            get { return allPluginsLazy.Value; }
        }

        #endregion

        #region Properties

        [SuppressMessage(
             "Microsoft.Naming",
             "CA1724:TypeNamesShouldNotMatchNamespaces",
             Justification = "This nested class never conflicts with plugin namespace.")]
        private ILocalizationService LocalizationService { get; }
        private IMigrationStorage MigrationStorage { get; }
        private IPluginPersistentStateFactory PersistentStateFactory { get; }

        /// <summary>
        /// Filled by OnBeforeMigration and emptied by OnAppendMigrationReport, so the file and item
        /// migration hooks see workers only between those calls.
        /// </summary>
        private List<MigrationWorkerWrapper> MigrationWorkerWrappers { get; } = new List<MigrationWorkerWrapper>();

        /// <summary>
        /// Filled by OnBeforePopulation and emptied at the end of OnAfterPopulation.
        /// </summary>
        private List<IPopulationModuleWorker> PopulationWorkers { get; } = new List<IPopulationModuleWorker>();

        #endregion

        #region [Cnsr] PluginManager()

        [ExcludeFromCodeCoverage]
        public PluginManager()
            : this(
                new PluginRepository(),
                new PluginPersistentStateFactory(),
                ServiceLocator.MigrationStorage,
                ServiceLocator.LocalizationService)
        {
        }

        public PluginManager(
            IPluginRepository pluginRepository,
            IPluginPersistentStateFactory persistentStateFactory, 
            IMigrationStorage migrationStorage,
            ILocalizationService localizationService)
        {
            Assert.ArgumentNotNull(pluginRepository, nameof(pluginRepository));
            Assert.ArgumentNotNull(persistentStateFactory, nameof(persistentStateFactory));
            Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));

            PersistentStateFactory = persistentStateFactory;
            MigrationStorage = migrationStorage;
            LocalizationService = localizationService;

            allPluginsLazy = new Lazy<IReadOnlyCollection<IModulePlugin>>(
                pluginRepository.LoadPlugins, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        #endregion

        #region GetEnabledPlugins

        public IReadOnlyCollection<IModulePlugin> GetEnabledPlugins()
        {
            Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration migration =
                MigrationStorage.GetOrCreateMigration();

            // In-memory state means listing saves nothing, though plugins without stored data get
            // an empty entry added to the fetched migration object; ToArray runs the filter once
            // instead of on every enumeration.
            return AllPlugins.Where(
                p => PersistentStateFactory.CreateInMemory(p.Key, migration).IsMigrationEnabled).ToArray();
        }

        #endregion

        #region OnAfter**

        public void OnAfterMigration(IMigrationStatusWriter statusWriter)
        {
            Assert.ArgumentNotNull(statusWriter, nameof(statusWriter));

            // Each worker counts as one unit, processed or failed, and a throwing worker does not
            // stop the loop: with three workers where the second throws, two are processed, one
            // failed, and only the second wrapper is marked Failed.
            foreach (MigrationWorkerWrapper wrapper in MigrationWorkerWrappers)
            {
                try
                {
                    wrapper.Worker.OnAfterMigration();
                    statusWriter.IncreaseProcessedUnitCount(1);
                }
                catch (Exception exc)
                {
                    statusWriter.IncreaseFailedUnitCount(1, exc);
                    wrapper.Failed = true;
                }
            }
        }

        public void OnAfterPopulation(IPopulationStatusTracker statusTracker)
        {
            Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

            foreach (IPopulationModuleWorker worker in PopulationWorkers)
            {
                // Exceptions are not caught here, so one throwing worker stops the later ones and
                // the list is not cleared.
                worker.OnAfterPopulation(statusTracker);
            }

            // Proactively free memory.
            PopulationWorkers.Clear();
        }

        #endregion

        #region OnAppendMigrationReport

        public void OnAppendMigrationReport(IMigrationReportDataAppender reportDataAppender)
        {
            Assert.ArgumentNotNull(reportDataAppender, nameof(reportDataAppender));

            // We may get MigrationWorkerWrapper list with default values in Failed flag,
            // since these values are set in OnAfterMigration() only.
            // However, OnAppendMigrationReport() is called in report file addition step,
            // which is executed after successful migration operations,
            // so we can avoid joining migration list.
            var migration = MigrationStorage.GetOrCreateMigration();

            foreach (var wrapper in MigrationWorkerWrappers)
            {
                IModulePlugin plugin = wrapper.Plugin;

                // Failed reflects only OnAfterMigration; a wrapper whose after step never ran is
                // reported as Done.
                string statusKey = wrapper.Failed
                    ? "MigrationReport_Plugins_StatusFailed"
                    : "MigrationReport_Plugins_StatusDone";

                reportDataAppender.AddResultsData(
                    plugin.Title,
                    LocalizationService.TranslateByKey(statusKey),
                    wrapper.Failed ? ReportEntryKind.Error : ReportEntryKind.Success);

                // In-memory state lets the report read versions and settings without writing to
                // storage.
                IPluginPersistentStateEx state = PersistentStateFactory.CreateInMemory(plugin.Key, migration);

                IReportSectionDataAppender pluginSettings = reportDataAppender.AddSettingsSection(plugin.Title);
                // A missing version is passed on as null through the null-conditional operator.
                pluginSettings.AddData(
                    LocalizationService.TranslateByKey("MigrationReport_Plugins_SourceVersion"),
                    state.SourceVersion?.ToString());
                pluginSettings.AddData(
                    LocalizationService.TranslateByKey("MigrationReport_Plugins_TargetVersion"),
                    state.TargetVersion?.ToString());

                plugin.AppendModuleSpecificReportData(pluginSettings, state);
            }

            // Clearing ends this run's worker list, so a second report call adds no plugin rows.
            MigrationWorkerWrappers.Clear();
        }

        #endregion

        #region OnBefore**

        public void OnBeforeMigration(MigrationContext context, IMigrationStatusWriter statusWriter)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(statusWriter, nameof(statusWriter));

            // Clearing first drops workers from an earlier run; AddRange enumerates the deferred
            // CreateWorkers sequence once, and that is when the workers are created.
            MigrationWorkerWrappers.Clear();
            MigrationWorkerWrappers.AddRange(
                CreateWorkers(
                    (plugin, state) => new MigrationWorkerWrapper(plugin.CreateMigrationWorker(context, state), plugin)));

            // Each worker's before step counts as one processed unit; an exception here is not
            // caught and skips the remaining workers.
            foreach (MigrationWorkerWrapper worker in MigrationWorkerWrappers)
            {
                worker.Worker.OnBeforeMigration();
                statusWriter.IncreaseProcessedUnitCount(1);
            }
        }

        public void OnBeforePopulation(MigrationContext context, IPopulationStatusTracker statusTracker)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

            // As with migration, workers are rebuilt from the plugins enabled at the start of each
            // run.
            PopulationWorkers.Clear();
            PopulationWorkers.AddRange(
                CreateWorkers(
                    (plugin, state) => plugin.CreatePopulationWorker(context, state)));

            foreach (IPopulationModuleWorker worker in PopulationWorkers)
            {
                worker.OnBeforePopulation(statusTracker);
            }
        }

        #endregion

        #region OnFileMigrating

        public Stream OnFileMigrating(FileOperation fileOperation, Stream fileStream)
        {
            Assert.ArgumentNotNull(fileOperation, nameof(fileOperation));
            Assert.ArgumentNotNull(fileStream, nameof(fileStream));
            Assert.ArgumentCondition(fileStream.CanSeek, nameof(fileStream), "Stream should be seekable.");

            // Streams are chained: with workers A and B, A gets the input rewound to 0 and returns
            // s1, s1 is rewound and given to B, and B's result is returned; with no workers the
            // input comes back unchanged and not rewound.
            foreach (MigrationWorkerWrapper wrapper in MigrationWorkerWrappers)
            {
                // Just to be safe, should be taken care about inside upstream plugin.
                fileStream.Seek(0, SeekOrigin.Begin);

                // A worker may return a new stream or the same one; the next worker and the caller
                // see only what it returned.
                fileStream = wrapper.Worker.OnFileMigrating(fileOperation, fileStream);
                
                // Checked after each worker because the next pass seeks back to the start of
                // whatever stream it returned.
                Assert.IsTrue(
                    fileStream.CanSeek,
                    w => $"Resulting stream should be seekable. Worker type: {w.Worker.GetType().FullName}",
                    wrapper);
            }

            return fileStream;
        }

        #endregion

        #region OnFilePopulating

        public OperationPopulationResult OnFilePopulating(FileOperation fileOperation)
        {
            Assert.ArgumentNotNull(fileOperation, nameof(fileOperation));

            // With no population workers the operation is included.
            var result = OperationPopulationResult.Include;

            foreach (IPopulationModuleWorker worker in PopulationWorkers)
            {
                result = worker.OnFilePopulating(fileOperation);

                // The first Exclude ends the loop, so later workers are not asked; otherwise the
                // last worker's answer is returned.
                if (result == OperationPopulationResult.Exclude)
                {
                    break;
                }
            }

            return result;
        }

        #endregion

        #region OnItemMigrating

        public void OnItemMigrating(ItemOperation itemOperation, ItemRecord itemRecord)
        {
            Assert.ArgumentNotNull(itemOperation, nameof(itemOperation));
            Assert.ArgumentNotNull(itemRecord, nameof(itemRecord));

            foreach (MigrationWorkerWrapper wrapper in MigrationWorkerWrappers)
            {
                wrapper.Worker.OnItemMigrating(itemOperation, itemRecord);
            }
        }

        #endregion

        #region OnItemPopulating

        public OperationPopulationResult OnItemPopulating(
            ItemOperation itemOperation,
            ItemRow comparisonItemRow,
            ItemRow sourceItemRow)
        {
            // The two item rows are not checked and are handed to each worker as given, null
            // included.
            Assert.ArgumentNotNull(itemOperation, nameof(itemOperation));

            var result = OperationPopulationResult.Include;

            foreach (IPopulationModuleWorker worker in PopulationWorkers)
            {
                result = worker.OnItemPopulating(itemOperation, comparisonItemRow, sourceItemRow);

                // Same rule as for files: an Exclude wins at once, otherwise the last worker
                // decides.
                if (result == OperationPopulationResult.Exclude)
                {
                    break;
                }
            }

            return result;
        }

        #endregion

        #region CreateWorkers()

        /// <summary>
        /// Deferred iterator: nothing runs, not even the migration fetch, until the caller
        /// enumerates it. The migration is fetched once and shared by every plugin's storage-based
        /// state, so changes workers make to their state are saved; the factory is called only for
        /// enabled plugins, in AllPlugins order.
        /// </summary>
        private IEnumerable<TWorker> CreateWorkers<TWorker>(
            Func<IModulePlugin, IPluginPersistentState, TWorker> factory)
        {
            Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration migration =
                MigrationStorage.GetOrCreateMigration();

            foreach (IModulePlugin plugin in AllPlugins)
            {
                IPluginPersistentStateEx pluginState = PersistentStateFactory.CreateStorageBased(plugin.Key, migration);

                if (pluginState.IsMigrationEnabled)
                {
                    yield return factory(plugin, pluginState);
                }
            }
        }

        #endregion
    }
}
