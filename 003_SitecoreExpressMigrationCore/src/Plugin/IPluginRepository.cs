/*
 * Loads the available module plugins as a read-only collection.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    public interface IPluginRepository
    {
        IReadOnlyCollection<IModulePlugin> LoadPlugins();
    }
}
