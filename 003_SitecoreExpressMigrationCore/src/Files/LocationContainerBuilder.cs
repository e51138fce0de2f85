/*
 * Builds the list of keyed locations for an instance and wraps it in a LocationContainer. The
 * website root always comes first, which makes it the container's default. A second "data"
 * location is added only when the configuration has a non-empty DataFolder setting. A relative
 * setting is resolved against the website root by the path helper.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Files
{
  /// <summary>
  /// The locations of an instance: the website folder (the default location) and the folder that
  /// the "DataFolder" setting names, which may be relative to the website folder.
  /// </summary>
  public class LocationContainerBuilder : ILocationContainerBuilder
  {
    public const string WebsiteLocationKey = "website";

    public const string DataLocationKey = "data";

    private const string DataFolderSettingName = "DataFolder";

    private readonly IPathHelper pathHelper;

    /// <summary>
    /// Without an injected helper, the text-only PathHelper is used.
    /// </summary>
    public LocationContainerBuilder() : this(new PathHelper())
    {
    }

    public LocationContainerBuilder(IPathHelper pathHelper)
    {
      Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

      this.pathHelper = pathHelper;
    }

    public ILocationContainer<TProvider, TConfiguration> BuildLocationContainer<TProvider, TConfiguration>(ICollection<TProvider> providers, TConfiguration configurationProvider)
      where TProvider : IKeyLocationProvider
      where TConfiguration : IReadOnlyLocationProvider
    {
      return new LocationContainer<TProvider, TConfiguration>(providers, configurationProvider);
    }

    public ICollection<T> GetLocationProviders<T>(string websiteRoot, IInstanceConfiguration instanceConfiguration, CreateLocationFunc<T> createFunc) where T : IKeyLocationProvider
    {
      Assert.ArgumentNotNullOrEmpty(websiteRoot, nameof(websiteRoot));
      Assert.ArgumentNotNull(instanceConfiguration, nameof(instanceConfiguration));
      Assert.ArgumentNotNull(createFunc, nameof(createFunc));

      // The website entry is added first because LocationContainer.Default takes the first
      // provider.
      var providers = new List<T> { createFunc(WebsiteLocationKey, websiteRoot) };

      var dataFolder = instanceConfiguration.GetSetting(DataFolderSettingName, false);
      // A missing or empty setting leaves only the website location.
      if (!string.IsNullOrEmpty(dataFolder))
      {
        // With root "C:\site" on Windows, "/App_Data" is not absolute, so it is joined as
        // "C:\site\App_Data". "D:\data" is absolute and passes through unchanged, without
        // normalization.
        providers.Add(createFunc(DataLocationKey, this.pathHelper.EnsureAbsoluteDirectoryPath(websiteRoot, dataFolder)));
      }

      return providers;
    }
  }
}
