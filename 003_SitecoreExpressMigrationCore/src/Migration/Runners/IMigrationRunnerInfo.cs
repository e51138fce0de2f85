/*
 * Read-only view pairing a runner's title with the tracker that reports its progress.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunnerInfo
    {
        IMigrationStatusTracker StatusTracker { get; }

        string Title { get; }
    }
}
