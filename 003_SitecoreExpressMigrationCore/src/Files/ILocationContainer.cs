/*
 * Holds keyed location providers together with a Default provider and a read-only Configuration
 * provider, and GetLocation resolves a provider by its key.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Files
{
    /// <summary>
    /// Both type parameters are declared out, so a container of derived provider types can be used
    /// where base types are expected.
    /// </summary>
    public interface ILocationContainer<out TProvider, out TConfiguration>
        where TProvider : IKeyLocationProvider 
        where TConfiguration : IReadOnlyLocationProvider
    {
        TConfiguration Configuration { get; }

        TProvider Default { get; }

        IEnumerable<TProvider> Providers { get; }

        TProvider GetLocation(string key);
    }
}
