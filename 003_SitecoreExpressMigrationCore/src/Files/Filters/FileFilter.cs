using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Core.Files.Filters
{
  /// <summary>
  /// Keeps ignore rules as paths and matches paths against them ignoring case and separator style.
  /// A path under an ignored directory is ignored as well. Rules and queried paths must be both
  /// absolute or both relative to the same root.
  /// </summary>
  public class FileFilter : IFileFilter
  {
    private readonly IPathHelper pathHelper = new PathHelper();

    private readonly List<string> ignoredDirectories = new List<string>();

    private readonly HashSet<string> ignoredFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    private readonly List<string> ignoredFilePrefixes = new List<string>();

    public void IgnoreDirectory(string path)
    {
      this.ignoredDirectories.Add(this.pathHelper.NormalizeDirectoryPath(path));
    }

    public void IgnoreFile(string path)
    {
      this.ignoredFiles.Add(this.pathHelper.NormalizeFilePath(path));
    }

    public void IgnoreFileByStartsWith(string path)
    {
      this.ignoredFilePrefixes.Add(this.pathHelper.NormalizeFilePath(path));
    }

    public bool IsDirectoryIgnored(string path)
    {
      return this.ignoredDirectories.Any(d => this.pathHelper.IsNestedDirectoryPath(d, path));
    }

    public bool IsFileIgnored(string path)
    {
      var filePath = this.pathHelper.NormalizeFilePath(path);
      return this.ignoredFiles.Contains(filePath)
        || this.ignoredFilePrefixes.Any(p => filePath.StartsWith(p, StringComparison.OrdinalIgnoreCase))
        || this.ignoredDirectories.Any(d => this.pathHelper.IsNestedFilePath(d, filePath));
    }
  }
}
