/*
 * Exposes an IReadOnlyLocationProvider as a configuration file-system proxy, so that configuration
 * can be built from a location that is not addressed through plain disk paths. Each incoming path,
 * relative or absolute, is turned into a path relative to the provider's RootFolder before the
 * provider is queried. An absolute path outside that root is rejected with an ArgumentException.
 * MapPath goes the other way and produces a normalized absolute path under the root. Path logic is
 * delegated to an IPathHelper that a caller may swap through PathHelper.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.Configuration.Building.Abstractions;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class LocationProviderToConfigurationFileSystemProxy : BaseConfigurationFileSystemProxy
  {
    private readonly IReadOnlyLocationProvider locationProvider;
    /// <summary>
    /// Set to a default PathHelper in the constructor, and the setter rejects null, so every method
    /// can rely on it being present.
    /// </summary>
    private IPathHelper pathHelper;

    public IPathHelper PathHelper
    {
      get
      {
        return this.pathHelper;
      }

      set
      {
        Assert.ArgumentNotNull(value, "value");
        this.pathHelper = value;
      }
    }

    public LocationProviderToConfigurationFileSystemProxy(IReadOnlyLocationProvider locationProvider)
    {
      Assert.ArgumentNotNull(locationProvider, "locationProvider");
      this.locationProvider = locationProvider;

      this.pathHelper = new PathHelper();
    }

    public override bool DirectoryExists(string relativeOrAbsoluteDirPath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsoluteDirPath, "relativeOrAbsoluteDirPath");

      // The path is converted to directory form before the provider is asked. DirectoryExists,
      // unlike GetDirectories and GetFiles, rejects an empty string.
      var relativePath = this.ToRelativeDirectoryPath(relativeOrAbsoluteDirPath);
      return this.locationProvider.DirectoryExists(relativePath);
    }

    public override bool FileExists(string relativeOrAbsolutePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      var relativePath = this.ToRelativeFilePath(relativeOrAbsolutePath);
      return this.locationProvider.FileExists(relativePath);
    }

    public override IReadOnlyCollection<string> GetDirectories(string relativeOrAbsoluteDirPath)
    {
      Assert.ArgumentNotNull(relativeOrAbsoluteDirPath, "relativeOrAbsoluteDirPath");

      var relativePath = this.ToRelativeDirectoryPath(relativeOrAbsoluteDirPath);
      // Only null is rejected here, so an empty string reaches ToRelativeDirectoryPath and is
      // treated as a relative path.
      return this.locationProvider.GetDirectories(relativePath);
    }

    public override IReadOnlyCollection<string> GetFiles(string relativeOrAbsoluteDirPath, string searchPattern)
    {
      Assert.ArgumentNotNull(relativeOrAbsoluteDirPath, "relativeOrAbsoluteDirPath");
      Assert.ArgumentNotNull(searchPattern, "searchPattern");

      var relativePath = this.ToRelativeDirectoryPath(relativeOrAbsoluteDirPath);
      return this.locationProvider.GetFiles(relativePath, searchPattern);
    }

    public override bool IsHidden(string relativeOrAbsolutePath)
    {
      // After the argument check this always returns false, so the layered-file logic never skips
      // a file from this source as hidden.
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      // Any file under the specified root will be treated as an explicit one
      return false;
    }

    public override string MapPath(string relativeOrAbsolutePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      // A relative input is resolved against the provider root and then normalized. The result is
      // an absolute path, not the relative form that the other methods send to the provider.
      var filePath = this.PathHelper.EnsureAbsoluteFilePath(this.locationProvider.RootFolder, relativeOrAbsolutePath);
      return this.PathHelper.NormalizeFilePath(filePath);
    }

    public override XmlDocument ReadXmlDocument(string relativeOrAbsolutePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      var doc = new XmlDocument();

      // The provider is addressed with a relative path. An absolute path outside the root throws
      // before any stream is opened.
      var relativePath = this.ToRelativeFilePath(relativeOrAbsolutePath);
      // The using block disposes the provider's stream once Load has consumed it, including when
      // parsing throws.
      using (var stream = this.locationProvider.OpenFileRead(relativePath))
      {
        doc.Load(stream);
      }

      return doc;
    }
    
    /// <summary>
    /// Converts a path to directory form. Relative input is normalized, and its leading backslash
    /// is trimmed, so "\App_Config\" reaches the provider without the backslash at the start.
    /// Absolute input must sit under RootFolder and is rewritten relative to it.
    /// </summary>
    private string ToRelativeDirectoryPath(string relativeOrAbsolutePath)
    {
      // We have a relative path
      if (!this.PathHelper.IsAbsolutePath(relativeOrAbsolutePath))
      {
        return this.PathHelper.NormalizeDirectoryPath(relativeOrAbsolutePath).TrimStart('\\');
      }

      var rootFolderPath = this.locationProvider.RootFolder;
      if (!this.PathHelper.IsNestedDirectoryPath(rootFolderPath, relativeOrAbsolutePath))
      {
        var message = $"The specified absolute path should be located under the root. " +
                      $"Path: '{relativeOrAbsolutePath}' Root: '{rootFolderPath}'";
        throw new ArgumentException(message);
      }

      return this.PathHelper.GetRelativeDirectoryPath(rootFolderPath, relativeOrAbsolutePath);
    }

    private string ToRelativeFilePath(string relativeOrAbsolutePath)
    {
      // We already have a relative path
      if (!this.PathHelper.IsAbsolutePath(relativeOrAbsolutePath))
      {
        // Same trimming as the directory variant, but with file-path normalization. An already
        // relative "\App_Config\Sitecore.config" is passed on without its leading backslash.
        return this.PathHelper.NormalizeFilePath(relativeOrAbsolutePath).TrimStart('\\');
      }

      var rootFolderPath = this.locationProvider.RootFolder;
      // The nesting check uses the file variant here, because the last segment is a file name
      // rather than a directory.
      if (!this.PathHelper.IsNestedFilePath(rootFolderPath, relativeOrAbsolutePath))
      {
        var message = $"The specified absolute path should be located under the root. " +
                      $"Path: '{relativeOrAbsolutePath}' Root: '{rootFolderPath}'";
        throw new ArgumentException(message);
      }

      return this.PathHelper.GetRelativeFilePath(rootFolderPath, relativeOrAbsolutePath);
    }
  }
}
