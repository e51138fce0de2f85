/*
 * Combines the read and write sides of both migration and analyzing status into one object, and
 * adds a direct status setter.
 */
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationStatus : IMigrationStatusTracker, IMigrationAnalyzingStatusTracker,
                                        IMigrationStatusWriter, IMigrationAnalyzingStatusWriter
    {
        void SetStatus(MigrationRunnerStatus status);
    }
}
