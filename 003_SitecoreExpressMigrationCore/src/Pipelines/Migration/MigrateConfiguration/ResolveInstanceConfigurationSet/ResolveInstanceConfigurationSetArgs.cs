using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Represents pipeline arguments definition for instance configuration files resolve process.
  /// </summary>
  /// <remarks>
  /// This class is based on "The high performance global state pattern" so it may be considered slightly unusual at first.
  /// </remarks>
  public class ResolveInstanceConfigurationSetArgs : PipelineArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResolveInstanceConfigurationSetArgs"/> class.
    /// </summary>
    /// <param name="configLocation">The sitecore configuration location.</param>
    public ResolveInstanceConfigurationSetArgs(IReadOnlyLocationProvider configLocation)
      : this(configLocation, new ConfigurationContentLoader(configLocation))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResolveInstanceConfigurationSetArgs"/> class.
    /// </summary>
    /// <param name="configLocation">The sitecore configuration location.</param>
    /// <param name="contentLoader">The content loader.</param>
    public ResolveInstanceConfigurationSetArgs(IReadOnlyLocationProvider configLocation, IConfigurationContentLoader contentLoader)
    {
      Assert.ArgumentNotNull(configLocation, "configLocation");
      Assert.ArgumentNotNull(contentLoader, "contentLoader");

      this.ConfigLocation = configLocation;
      this.PatchConfigsFileSet = new List<ISingleConfigurationFileContainer>();
      this.DiffConfigsFileSet = new List<ISingleConfigurationFileContainer>();
      // The set uses the default case-sensitive comparer, so duplicates that differ only in case
      // can still be added. IsFileResolved compensates by comparing without regard to case.
      this.ResolvedFilePaths = new HashSet<string>();

      this.ContentLoader = contentLoader;
    }

    /// <summary>
    /// Gets the config location.
    /// </summary>
    public IReadOnlyLocationProvider ConfigLocation { get; }

    /// <summary>
    /// Gets the content loader.
    /// </summary>
    public IConfigurationContentLoader ContentLoader { get; }

    /// <summary>
    /// Gets the diff configuration files set.
    /// </summary>
    public ICollection<ISingleConfigurationFileContainer> DiffConfigsFileSet { get; }

    /// <summary>
    /// Gets the patch configuration files set.
    /// </summary>
    public ICollection<ISingleConfigurationFileContainer> PatchConfigsFileSet { get; }

    /// <summary>
    /// Gets or sets the resulting instance configuration files set.
    /// </summary>
    public InstanceConfigurationSet Result { get; set; }

    private ISet<string> ResolvedFilePaths { get; }

    /// <summary>
    /// Adds the path of processed FILE into resolved files storage.
    /// </summary>
    /// <param name="relativePathKey">The file relative path key.</param>
    public void AddResolvedFile(string relativePathKey)
    {
      Assert.ArgumentNotNullOrEmpty(relativePathKey, "relativePathKey");

      this.ResolvedFilePaths.Add(this.NormalizeConfigurationFileRelativePathKey(relativePathKey));
    }

    /// <summary>
    /// Determines whether the file with incoming file relative path key (= not URI component, so "/" & "\" can be used also in conjuction) has been resolved.
    /// </summary>
    /// <param name="relativePathKey">The file relative path key.</param>
    /// <returns><c>true</c> if file has been already resolved; otherwise, <c>false</c>.</returns>
    public bool IsFileResolved(string relativePathKey)
    {
      Assert.ArgumentNotNullOrEmpty(relativePathKey, "relativePathKey");

      // The LINQ Contains overload with a comparer scans the set in linear time instead of using a
      // hash lookup.
      return this.ResolvedFilePaths.Contains(this.NormalizeConfigurationFileRelativePathKey(relativePathKey), StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// For example, on Windows "/App_Config/Include/a.config" becomes
    /// "App_Config\Include\a.config". Case is kept, and a null argument throws.
    /// </summary>
    public string NormalizeConfigurationFileRelativePathKey(string relativePathKey)
    {
      return relativePathKey.Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
    }
  }
}
