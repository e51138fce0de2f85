/*
 * Creates location providers from a key and a root folder, with or without a caller-supplied
 * IFileFilter, and creates a filter for configuration files. CreateLocationFunc is the delegate
 * shape for building any IKeyLocationProvider from a key and a root.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Files.Filters;

namespace Sitecore.ExpressMigration.Core.Files
{
    public delegate T CreateLocationFunc<out T>(string key, string rootFolder)
    where T : IKeyLocationProvider;

    public interface IFileLocationFactory
    {
        IFileFilter GetConfigFileFilter(string rootFolder);

        ILocationProvider GetLocationProvider(string key, string rootFolder);

        ILocationProvider GetLocationProvider(string key, string rootFolder, IFileFilter filter);
    }
}
