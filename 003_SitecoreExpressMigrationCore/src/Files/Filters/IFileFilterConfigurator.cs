/*
 * Adds ignore rules to an IFileFilter for a root folder, based on the supplied instance
 * configuration.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;

namespace Sitecore.ExpressMigration.Core.Files.Filters
{
    public interface IFileFilterConfigurator
    {
        void ConfigureIgnores(IFileFilter filter, string rootFolder, IInstanceConfiguration instanceConfiguration);
    }
}
