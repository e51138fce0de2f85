/*
 * Answers configuration file-system queries against a real or abstracted IFileSystem, with every
 * incoming path first resolved against a fixed root directory. Each query method passes its
 * argument through MapPath and then calls the matching IFileSystem member on the absolute result.
 * Path resolution goes through a replaceable IPathHelper, so the set of paths that count as
 * relative or absolute depends on that helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.Configuration.Building.Abstractions;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class FileSystemToConfigurationFileSystemProxyAdapter : BaseConfigurationFileSystemProxy
  {
    private IPathHelper pathHelper = new PathHelper();

    public IPathHelper PathHelper
    {
      get { return this.pathHelper; }
      set
      {
        Assert.ArgumentNotNull(this.pathHelper, "value");
        this.pathHelper = value;
      }
    }

    /// <summary>
    /// Base directory for relative paths, for example the folder that contains the application's
    /// config file.
    /// </summary>
    public string RootDirectory { get; }

    private readonly IFileSystem fileSystem;

    public FileSystemToConfigurationFileSystemProxyAdapter(string rootDirectory, IFileSystem fileSystem)
    {
      Assert.ArgumentNotNullOrEmpty(rootDirectory, "rootDirectory");
      Assert.ArgumentNotNull(fileSystem, "fileSystem");

      this.RootDirectory = rootDirectory;
      this.fileSystem = fileSystem;
    }

    public override bool DirectoryExists(string relativeOrAbsoluteDirPath)
    {
      return this.fileSystem.Directory.Exists(this.MapPath(relativeOrAbsoluteDirPath));
    }

    public override bool FileExists(string relativeOrAbsolutePath)
    {
      return this.fileSystem.File.Exists(this.MapPath(relativeOrAbsolutePath));
    }

    public override IReadOnlyCollection<string> GetDirectories(string relativeOrAbsoluteDirPath)
    {
      return this.fileSystem.Directory.GetDirectories(this.MapPath(relativeOrAbsoluteDirPath));
    }

    public override IReadOnlyCollection<string> GetFiles(string relativeOrAbsoluteDirPath, string searchPattern)
    {
      return this.fileSystem.Directory.GetFiles(this.MapPath(relativeOrAbsoluteDirPath), searchPattern);
    }

    public override bool IsHidden(string relativeOrAbsolutePath)
    {
      // Reads the attributes of the mapped path and reports only the Hidden flag. Other
      // attributes, such as ReadOnly, are ignored.
      return this.fileSystem.File.GetAttributes(this.MapPath(relativeOrAbsolutePath)).HasFlag(FileAttributes.Hidden);
    }

    public override string MapPath(string relativeOrAbsolutePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      // A trailing "\" or "/" marks a directory. For "App_Config/Include/" the directory branch is
      // taken. For "App_Config/Include/x.config" the file branch is taken.
      var isDirArgument = relativeOrAbsolutePath.EndsWith("\\", StringComparison.Ordinal)
                          || relativeOrAbsolutePath.EndsWith("/", StringComparison.Ordinal);      

      // If the given value is not a directory path, we consider it to be a file path of some kind
      if (!isDirArgument)
      {
        return this.PathHelper.EnsureAbsoluteFilePath(this.RootDirectory, relativeOrAbsolutePath);
      }

      // Otherwise, since the value ends with a backslash, we need to preserve it
      return this.PathHelper.EnsureAbsoluteDirectoryPath(this.RootDirectory, relativeOrAbsolutePath);
    }

    /// <summary>
    /// Reads the whole file as text and parses it into a new XmlDocument on every call. Nothing is
    /// cached at this level, and malformed XML throws from LoadXml.
    /// </summary>
    public override XmlDocument ReadXmlDocument(string relativeOrAbsolutePath)
    {
      var content = this.fileSystem.File.ReadAllText(this.MapPath(relativeOrAbsolutePath));
      var doc = new XmlDocument();
      doc.LoadXml(content);
      return doc;
    }

  }
}
