/*
 * Write side of a runner's status. It adds to the processed and failed counters, sets the totals
 * and appends messages. It also sets the disabled end state and the skipped end state, which takes
 * an explanation.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationStatusWriter : IMigrationAnalyzingStatusWriter
    {
        void AddMessage(string message);

        void IncreaseFailedUnitCount(uint value, Exception exception);

        void IncreaseProcessedUnitCount(uint value);

        void SetDisabled();

        void SetSkipped(string explanation);

        void SetTotalToProcessUnitCount(ulong value);

        void SetTotalUnitCount(ulong value);
    }
}
