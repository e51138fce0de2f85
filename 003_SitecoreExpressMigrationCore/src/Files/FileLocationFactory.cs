/*
 * Builds location providers for folders on disk; every provider from one factory shares its hash
 * engine, file system and path helper, so a substitute file system passed to the three-argument
 * constructor reaches every provider.
 */
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files.Filters;
using Sitecore.ExpressMigration.Core.Hashing;

namespace Sitecore.ExpressMigration.Core.Files
{
  /// <summary>
  /// Creates <see cref="LocalLocationProvider"/>s over the local disk.
  /// </summary>
  public class FileLocationFactory : IFileLocationFactory
  {
    private readonly IHashEngine hashEngine;

    private readonly IFileSystem fileSystem;

    private readonly IPathHelper pathHelper;

    /// <summary>
    /// By default it uses the real disk through System.IO.Abstractions and a new PathHelper.
    /// </summary>
    public FileLocationFactory(IHashEngine hashEngine) : this(hashEngine, new System.IO.Abstractions.FileSystem(), new PathHelper())
    {
    }

    public FileLocationFactory(IHashEngine hashEngine, IFileSystem fileSystem, IPathHelper pathHelper)
    {
      Assert.ArgumentNotNull(hashEngine, nameof(hashEngine));
      Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));
      Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

      this.hashEngine = hashEngine;
      this.fileSystem = fileSystem;
      this.pathHelper = pathHelper;
    }

    /// <summary>
    /// The configuration readers address web.config and App_Config by path and pick the files by
    /// extension themselves, so the filter starts without rules.
    /// </summary>
    public IFileFilter GetConfigFileFilter(string rootFolder)
    {
      // rootFolder is only checked for null or empty; the filter returned is the same for every
      // root.
      Assert.ArgumentNotNullOrEmpty(rootFolder, nameof(rootFolder));

      return new FileFilter();
    }

    public ILocationProvider GetLocationProvider(string key, string rootFolder)
    {
      // With a new FileFilter, the provider ignores no file or directory.
      return this.GetLocationProvider(key, rootFolder, new FileFilter());
    }

    public ILocationProvider GetLocationProvider(string key, string rootFolder, IFileFilter filter)
    {
      // Each call creates a new provider, even for a key used before.
      return new LocalLocationProvider(key, rootFolder, filter, this.hashEngine, this.fileSystem, this.pathHelper);
    }
  }
}
