/*
 * Plugin contract for migrating a module's own data. A plugin reports which Sitecore versions it
 * supports and whether it is installed on an instance. It also creates workers for the population
 * and migration phases and adds its own data to the report. Population workers decide, for each
 * file or item operation, whether to include it. Migration workers get hooks before and after the
 * run and for each item, and they can replace a file's stream.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Reporting;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    /// <summary>
    /// The verdict a population worker returns for a single file or item operation.
    /// </summary>
    public enum OperationPopulationResult
    {
        Include,
        Exclude
    }

    /// <summary>
    /// Hooks for the migration phase; the before and after calls take no arguments, so per-run data
    /// has to come from the context given when the worker was created.
    /// </summary>
    public interface IMigrationModuleWorker
    {
        void OnAfterMigration();

        void OnBeforeMigration();

        /// <summary>
        /// Takes the file's stream and returns a stream, so a worker can hand back either the input
        /// or transformed content.
        /// </summary>
        System.IO.Stream OnFileMigrating(FileOperation operation, System.IO.Stream fileStream);

        void OnItemMigrating(ItemOperation operation, ItemRecord item);
    }

    /// <summary>
    /// Hooks for the population phase; the before and after calls both get the population tracker
    /// to read progress from.
    /// </summary>
    public interface IPopulationModuleWorker
    {
        void OnAfterPopulation(IPopulationStatusTracker statusTracker);

        void OnBeforePopulation(IPopulationStatusTracker statusTracker);

        OperationPopulationResult OnFilePopulating(FileOperation operation);

        /// <summary>
        /// Gets the operation together with the item's row from both the comparison side and the
        /// source side.
        /// </summary>
        OperationPopulationResult OnItemPopulating(ItemOperation operation, ItemRow comparisonItemRow,
            ItemRow sourceItemRow);
    }

    public interface IModulePlugin
    {
        string Key { get; }

        string Title { get; }

        /// <summary>
        /// allow plugins to append any module specific (like checksums) to report
        /// </summary>
        void AppendModuleSpecificReportData(IReportSectionDataAppender dataAppender, IPluginPersistentState persistentState);

        /// <summary>
        /// Both worker factories receive the plugin's persistent state alongside the migration
        /// context.
        /// </summary>
        IMigrationModuleWorker CreateMigrationWorker(MigrationContext migrationContext, IPluginPersistentState persistentState);

        IPopulationModuleWorker CreatePopulationWorker(MigrationContext migrationContext, IPluginPersistentState persistentState);

        /// <summary>
        /// returns all supported source versions
        /// </summary>
        IReadOnlyCollection<SitecoreVersion> GetSupportedSourceVersions(SitecoreVersion sourceSitecoreVersion);

        /// <summary>
        /// returns all supported target versions
        /// </summary>
        IReadOnlyCollection<SitecoreVersion> GetSupportedTargetVersion(SitecoreVersion targetSitecoreVersion);

        /// <summary>
        /// allow plugin to check his requirements on instance level
        /// </summary>
        bool IsModuleInstalled(IInstance instance, SitecoreVersion pluginVersion);
    }
}
