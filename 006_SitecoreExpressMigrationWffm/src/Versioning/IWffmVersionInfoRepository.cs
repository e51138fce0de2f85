/*
 * Returns a read-only collection of WffmVersionInfo entries.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Versioning
{
    public interface IWffmVersionInfoRepository
    {
        IReadOnlyCollection<WffmVersionInfo> GetVersionInfo();
    }
}
