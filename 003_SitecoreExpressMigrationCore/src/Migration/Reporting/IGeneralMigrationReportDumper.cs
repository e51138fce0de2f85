/*
 * Writes the overall migration status, taken from the runner contexts and the final result, into a
 * report builder.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IGeneralMigrationReportDumper
    {
        void DumpMigrationStatusToReport(IMigrationReportBuilder reportBuilder, IEnumerable<IMigrationRunnerContext> runnerContexts, MigrationResult migrationResult);
    }
}
