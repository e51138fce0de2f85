namespace Sitecore.Configuration.Building.Abstractions
{
  using System.Collections.Generic;
  using System.Xml;

  /// <summary>
  /// The files the configuration is built from. Paths are relative to the proxy's root or
  /// absolute; a trailing '/' or '\' marks a directory.
  /// </summary>
  public abstract class BaseConfigurationFileSystemProxy
  {
    public abstract bool DirectoryExists(string relativeOrAbsoluteDirPath);

    public abstract bool FileExists(string relativeOrAbsolutePath);

    public abstract IReadOnlyCollection<string> GetDirectories(string relativeOrAbsoluteDirPath);

    public abstract IReadOnlyCollection<string> GetFiles(string relativeOrAbsoluteDirPath, string searchPattern);

    /// <summary>
    /// Hidden files and folders are left out when an include folder is scanned.
    /// </summary>
    public abstract bool IsHidden(string relativeOrAbsolutePath);

    public abstract string MapPath(string relativeOrAbsolutePath);

    public abstract XmlDocument ReadXmlDocument(string relativeOrAbsolutePath);
  }
}
