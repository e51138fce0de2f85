/*
 * Central entry point for plugins. It lists all plugins as well as the enabled ones, and it offers
 * the same population and migration hooks as the module workers. The before-hooks also take the
 * migration context, and the migration hooks take a status writer. OnFilePopulating and
 * OnItemPopulating return a single include or exclude verdict for each operation, and
 * OnFileMigrating returns a single stream.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Migration.Reporting;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    public interface IPluginManager
    {
        IReadOnlyCollection<IModulePlugin> AllPlugins { get; }

        IReadOnlyCollection<IModulePlugin> GetEnabledPlugins();

        void OnAfterMigration(IMigrationStatusWriter statusWriter);

        void OnAfterPopulation(IPopulationStatusTracker statusTracker);

        void OnAppendMigrationReport(IMigrationReportDataAppender reportDataAppender);

        void OnBeforeMigration(MigrationContext context, IMigrationStatusWriter statusWriter);

        void OnBeforePopulation(MigrationContext context, IPopulationStatusTracker statusTracker);

        System.IO.Stream OnFileMigrating(FileOperation fileOperation, System.IO.Stream fileStream);

        OperationPopulationResult OnFilePopulating(FileOperation fileOperation);

        void OnItemMigrating(ItemOperation itemOperation, Data.Items.ItemRecord itemRecord);

        OperationPopulationResult OnItemPopulating(ItemOperation itemOperation, Data.Items.ItemRow comparisonItemRow,
            Data.Items.ItemRow sourceItemRow);
    }
}
