/*
 * Accumulates message strings and exposes them as a read-only list.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationMessagesCollector
    {
        IReadOnlyList<string> Messages { get; }

        void Add(string newMessage);
    }
}
