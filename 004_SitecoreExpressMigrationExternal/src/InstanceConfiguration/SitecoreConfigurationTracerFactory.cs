/*
 * Creates configuration tracers over a location provider: the provider is wrapped in a
 * path-translating proxy, that proxy is wrapped in a cache, and the result is bound to a new
 * builder. Null arguments are rejected by the LocationProviderToConfigurationFileSystemProxy
 * constructor.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class SitecoreConfigurationTracerFactory : IConfigurationTracerFactory
  {
    public IConfigurationTracer CreateTracer(IReadOnlyLocationProvider configurationLocationProvider)
    {
      var cachingFileSystemProxy = new CachingConfigurationFileSystemProxy(
        new LocationProviderToConfigurationFileSystemProxy(configurationLocationProvider));

      var configurationBuilder = new SitecoreConfigurationBuilder();
      return new SitecoreConfigurationBuilderToTracerAdapter(cachingFileSystemProxy, configurationBuilder);
    }
  }
}
