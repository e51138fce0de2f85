/*
 * Serves the configuration builder's file-system abstraction from a real folder. Each path is
 * mapped under the root before System.IO is called, and no file is treated as hidden. Write and
 * ToRelative help tests lay out files and turn paths back into forward-slash paths relative to the
 * root.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigurationBuilding
{
  using System.Collections.Generic;
  using System.IO;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;

  /// <summary>
  /// The configuration files of a folder on disk (004's proxies are not built here).
  /// </summary>
  internal class FolderFileSystemProxy : BaseConfigurationFileSystemProxy
  {
    private readonly string root;

    public FolderFileSystemProxy(string root)
    {
      this.root = root;
    }

    public override bool DirectoryExists(string path) => Directory.Exists(this.MapPath(path));

    public override bool FileExists(string path) => File.Exists(this.MapPath(path));

    public override IReadOnlyCollection<string> GetDirectories(string path) => Directory.GetDirectories(this.MapPath(path));

    public override IReadOnlyCollection<string> GetFiles(string path, string searchPattern) => Directory.GetFiles(this.MapPath(path), searchPattern);

    public override bool IsHidden(string path) => false;

    /// <summary>
    /// Backslashes become forward slashes, so "App_Config\Include" maps to root/App_Config/Include.
    /// Path.Combine returns a path that is already rooted unchanged.
    /// </summary>
    public override string MapPath(string path) => Path.Combine(this.root, path.Replace('\\', '/'));

    public override XmlDocument ReadXmlDocument(string path)
    {
      var document = new XmlDocument();
      document.Load(this.MapPath(path));
      return document;
    }

    /// <summary>
    /// Writes a file under the root, creating its folders.
    /// </summary>
    public void Write(string relativePath, string content)
    {
      var path = this.MapPath(relativePath);
      // Creates every missing folder on the way, so a test can write nested paths directly.
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, content);
    }

    /// <summary>
    /// Strips the full root path and one separator. For example, root/App_Config/Sitecore/a.config
    /// becomes "App_Config/Sitecore/a.config".
    /// </summary>
    public string ToRelative(string path) => Path.GetFullPath(this.MapPath(path)).Substring(Path.GetFullPath(this.root).Length + 1).Replace('\\', '/');
  }
}
