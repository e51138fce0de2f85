namespace Sitecore.Configuration.Building.Layering
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Sitecore.Configuration.Building.Abstractions;

  /// <summary>
  /// The "*.config" files of one include folder: the load-order entries first, in their order,
  /// then every other file of the folder. A folder gives its own files before its subfolders',
  /// each by name; scanning skips hidden files and folders.
  /// </summary>
  public class ConfigurationLayer : IConfigurationLayer
  {
    private readonly string includeFolder;

    private readonly IReadOnlyCollection<ConfigEntryInfo> loadOrder;

    private readonly BaseConfigurationFileSystemProxy fileSystem;

    /// <summary>
    /// The include folder ends with '/'; the entries' paths are relative to it, '/'-separated.
    /// </summary>
    public ConfigurationLayer(string name, string includeFolder, IReadOnlyCollection<ConfigEntryInfo> loadOrder, BaseConfigurationFileSystemProxy fileSystem)
    {
      this.Name = name;
      this.includeFolder = includeFolder;
      this.loadOrder = loadOrder;
      this.fileSystem = fileSystem;
    }

    public string Name { get; }

    public IReadOnlyCollection<string> GetConfigurationFiles()
    {
      var result = new List<string>();
      if (!this.fileSystem.DirectoryExists(this.includeFolder))
      {
        return result;
      }

      foreach (var entry in this.loadOrder)
      {
        var path = this.includeFolder + entry.RelativePath;
        if (entry.Type == ConfigEntryType.File && this.fileSystem.FileExists(path))
        {
          result.Add(path);
        }
        else if (entry.Type == ConfigEntryType.Folder && this.fileSystem.DirectoryExists(path + "/"))
        {
          this.AddFolderFiles(path + "/", null, result);
        }
      }

      this.AddFolderFiles(this.includeFolder, string.Empty, result);
      return result;
    }

    private static string GetName(string path)
    {
      var trimmed = path.TrimEnd('/', '\\');
      return trimmed.Substring(trimmed.LastIndexOfAny(new[] { '/', '\\' }) + 1);
    }

    /// <summary>
    /// With a relative folder path given, entries listed in the load order are skipped, as they
    /// were added before.
    /// </summary>
    private void AddFolderFiles(string folder, string relativeFolder, List<string> result)
    {
      var files = this.fileSystem.GetFiles(folder, "*.config").Where(f => !this.fileSystem.IsHidden(f)).OrderBy(GetName, StringComparer.OrdinalIgnoreCase);
      foreach (var file in files)
      {
        if (!this.IsListed(relativeFolder, file, ConfigEntryType.File))
        {
          result.Add(file);
        }
      }

      var directories = this.fileSystem.GetDirectories(folder).Where(d => !this.fileSystem.IsHidden(d)).OrderBy(GetName, StringComparer.OrdinalIgnoreCase);
      foreach (var directory in directories)
      {
        if (!this.IsListed(relativeFolder, directory, ConfigEntryType.Folder))
        {
          this.AddFolderFiles(directory + "/", relativeFolder == null ? null : relativeFolder + GetName(directory) + "/", result);
        }
      }
    }

    private bool IsListed(string relativeFolder, string path, ConfigEntryType type)
    {
      return relativeFolder != null && this.loadOrder.Contains(new ConfigEntryInfo { RelativePath = relativeFolder + GetName(path), Type = type });
    }
  }
}
