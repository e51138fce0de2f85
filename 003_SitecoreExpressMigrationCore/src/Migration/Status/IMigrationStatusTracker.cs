/*
 * Read-only progress view of a runner. It exposes unit counts, the collected messages, the current
 * status and its explanation. Observers can subscribe to the StatusChanged event to refresh their
 * display.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationStatusTracker : IMigrationAnalyzingStatusTracker
    {
        event EventHandler StatusChanged;

        ulong FailedUnitCount { get; }

        IReadOnlyList<string> Messages { get; }

        ulong ProcessedUnitCount { get; }

        MigrationRunnerStatus Status { get; }

        string StatusExplanation { get; }

        ulong TotalToProcessUnitCount { get; }

        ulong TotalUnitCount { get; }
    }
}
