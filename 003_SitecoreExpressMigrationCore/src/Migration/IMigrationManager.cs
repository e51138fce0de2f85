/*
 * Exposes information about the migration runners and runs the migration, returning its summary.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration
{
    public interface IMigrationManager
    {
        IEnumerable<IMigrationRunnerInfo> GetMigrationRunnerInfo();

        IMigrationSummary RunMigration();
    }
}
