/*
 * Plugs the forms module into the migration: it reports which module versions fit a given CMS
 * version, detects the module on an instance by one file, and builds the workers the migration and
 * population steps run. Both workers get their strategies from one strategy factory, which each
 * call to CreateMigrationWorker or CreatePopulationWorker asks again, passing the given context
 * and persistent state to the form data strategy. The default constructor gives the strategy
 * factory and the plugin two repository instances, which read the same static version list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Migration.Reporting;
using Sitecore.ExpressMigration.Core.Plugin;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wffm.Extensions;
using Sitecore.ExpressMigration.Wffm.Services;
using Sitecore.ExpressMigration.Wffm.Strategy;
using Sitecore.ExpressMigration.Wffm.UI;
using Sitecore.ExpressMigration.Wffm.Versioning;
using Sitecore.ExpressMigration.Wffm.Workers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters.ModuleConfiguration;

namespace Sitecore.ExpressMigration.Wffm
{
    /// <summary>
    /// The Web Forms for Marketers module plugin, found by the plugin repository in the plugins
    /// folder.
    /// </summary>
    public class WffmPlugin : IUIConfigurableModulePlugin
    {
        /// <summary>
        /// A file every module installation puts in the website's bin folder.
        /// </summary>
        private static readonly string ModuleAssemblyPath = Path.Combine("bin", "Sitecore.Forms.Core.dll");

        /// <summary>
        /// Source of every strategy the two workers receive; asked again on each worker creation.
        /// </summary>
        private IStrategyFactory StrategyFactory { get; }

        /// <summary>
        /// Read by GetModuleVersions to match module versions to a CMS version.
        /// </summary>
        private IWffmVersionInfoRepository VersionInfoRepo { get; }

        /// <summary>
        /// Default wiring for the plugin host, which creates plugins through this constructor.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public WffmPlugin()
            : this(CreateStrategyFactory(new WffmVersionInfoRepository()), new WffmVersionInfoRepository())
        {
        }

        /// <summary>
        /// Both arguments are required; the assertions throw on null before any property is set.
        /// </summary>
        public WffmPlugin(IStrategyFactory strategyFactory, IWffmVersionInfoRepository versionInfoRepo)
        {
            Assert.ArgumentNotNull(strategyFactory, nameof(strategyFactory));
            Assert.ArgumentNotNull(versionInfoRepo, nameof(versionInfoRepo));

            StrategyFactory = strategyFactory;
            VersionInfoRepo = versionInfoRepo;
        }

        public string Key => WffmPluginConstants.Key;

        public string Title => WffmPluginConstants.Title;

        public void AppendModuleSpecificReportData(IReportSectionDataAppender dataAppender, IPluginPersistentState persistentState)
        {
            Assert.ArgumentNotNull(dataAppender, nameof(dataAppender));
            Assert.ArgumentNotNull(persistentState, nameof(persistentState));

            // The report row's label is looked up by key in the module's localization service; its
            // value is the form data status read from the persistent state, as text.
            dataAppender.AddData(
                WffmServiceLocator.WffmLocalizationService.TranslateByKey("Report_FormDataMigrationStatus"),
                persistentState.GetFormDataMigrationStatus().ToString());
        }

        /// <summary>
        /// Lazy, like the requests it hands on to, so nothing is asked of the state until the
        /// wizard enumerates them.
        /// </summary>
        public IEnumerable<IUserDataRequest> CreateConfigurationRequests(IPluginPersistentState state, MigrationContext migrationContext)
        {
            return new PluginUIConfigurator().CreateConfigurationRequests(state, migrationContext);
        }

        public IMigrationModuleWorker CreateMigrationWorker(MigrationContext migrationContext, IPluginPersistentState persistentState)
        {
            // Arguments follow the worker's constructor order: tracking field, list field, save
            // actions, form data. Only the tracking field and form data strategies depend on the
            // migration context.
            return new WffmMigrationWorker(
                StrategyFactory.CreateTrackingFieldStrategy(migrationContext),
                StrategyFactory.CreateListFieldStrategy(),
                StrategyFactory.CreateSaveActionsStrategy(),
                StrategyFactory.CreateFormDataMigrationStrategy(migrationContext, persistentState));
        }

        public IPopulationModuleWorker CreatePopulationWorker(MigrationContext migrationContext, IPluginPersistentState persistentState)
        {
            // The population worker gets a form data strategy too, so it can reset the copy status
            // before a new population.
            return new WffmPopulationWorker(
                StrategyFactory.CreateVolatileItemStrategy(migrationContext),
                StrategyFactory.CreateFormDataMigrationStrategy(migrationContext, persistentState));
        }

        public IReadOnlyCollection<SitecoreVersion> GetSupportedSourceVersions(SitecoreVersion sourceSitecoreVersion)
        {
            // Source and target share one lookup: every known module version whose CMS range
            // contains the given version.
            return GetModuleVersions(sourceSitecoreVersion);
        }

        public IReadOnlyCollection<SitecoreVersion> GetSupportedTargetVersion(SitecoreVersion targetSitecoreVersion)
        {
            return GetModuleVersions(targetSitecoreVersion);
        }

        public bool IsModuleInstalled(IInstance instance, SitecoreVersion pluginVersion)
        {
            Assert.ArgumentNotNull(instance, nameof(instance));

            // Detection is by file presence under the instance's default location only, so the
            // module counts as installed whatever its version.
            return instance.Locations.Default.FileExists(ModuleAssemblyPath);
        }

        /// <summary>
        /// Form data goes to SQL Server through the program's configured SQL Server factories.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static IStrategyFactory CreateStrategyFactory(IWffmVersionInfoRepository versionInfoRepo)
        {
            var retryer = new Retryer(500, 3);
            return new StrategyFactory(
                new FormDataProviderFactory(
                    new RetryingDbQueryRunnerFactory(retryer),
                    ServiceLocator.BulkInsertFactory,
                    new SqLiteConnectionStringTuner(),
                    ServiceLocator.SqlServerConnectionFactory),
                versionInfoRepo);
        }

        private IReadOnlyCollection<SitecoreVersion> GetModuleVersions(SitecoreVersion sitecoreVersion)
        {
            Assert.ArgumentNotNull(sitecoreVersion, nameof(sitecoreVersion));

            // With the default repository, CMS 8.1 rev. 160302 falls only in [8.1 rev. 0,8.2 rev.
            // 0) and yields module 8.1 rev. 151217; a CMS version outside every range yields an
            // empty array, not null.
            return VersionInfoRepo.GetVersionInfo()
                .Where(info => info.SitecoreVersions.IsInRange(sitecoreVersion))
                .Select(info => info.Version)
                .ToArray();
        }
    }
}
