/*
 * Sets up file locations in two steps. GetLocationProviders creates a provider collection for a
 * website root and instance configuration using the supplied CreateLocationFunc.
 * BuildLocationContainer then combines that collection with a configuration provider into a
 * container.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;

namespace Sitecore.ExpressMigration.Core.Files
{
    public interface ILocationContainerBuilder
    {
        ILocationContainer<TProvider, TConfiguration> BuildLocationContainer<TProvider, TConfiguration>(ICollection<TProvider> providers, TConfiguration configurationProvider)
            where TProvider : IKeyLocationProvider
            where TConfiguration : IReadOnlyLocationProvider;

        ICollection<T> GetLocationProviders<T>(string websiteRoot, IInstanceConfiguration instanceConfiguration, CreateLocationFunc<T> createFunc) where T : IKeyLocationProvider;
    }
}
