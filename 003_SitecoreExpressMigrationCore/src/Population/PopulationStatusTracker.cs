/*
 * Counts processed units in a long, updated and read through Interlocked so threads can share it
 * without locks; Processed casts the value to ulong.
 */
using System.Threading;

namespace Sitecore.ExpressMigration.Core.Population
{
    public class PopulationStatusTracker : IPopulationStatusTracker, IPopulationStatusReader
    {
        private long processed;

        public ulong Processed => (ulong)Interlocked.Read(ref this.processed);

        public void IncrementProcessedCount()
        {
            Interlocked.Increment(ref this.processed);
        }
    }
}
