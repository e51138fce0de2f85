/*
 * Read side of the analyzing phase: a running count and an in-progress flag.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationAnalyzingStatusTracker
    {
        ulong AnalyzedCount { get; }

        bool IsAnalyzingInProgress { get; }
    }
}
