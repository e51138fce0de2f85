/*
 * Each public method normalizes its inputs before comparing or joining, so callers may pass either
 * separator style. Nesting and relative-path methods build on the same normalization. Because of
 * this, a root and a path that differ only in case or separators still match.
 */
using System;
using System.IO;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Files
{
  /// <summary>
  /// Path arithmetic on text only; the disk is never read. Both '\' and '/' are taken as separators
  /// and written as the platform's one; paths are compared ignoring case. A path is absolute when
  /// it has a drive or share root ("C:\", "\\server\share"), or, on a platform whose separator is
  /// '/', a "/" root; "\data" is rooted but relative.
  /// </summary>
  public class PathHelper : IPathHelper
  {
    private static readonly char Separator = Path.DirectorySeparatorChar;

    private static readonly char[] Separators = { '\\', '/' };

    public string EnsureAbsoluteDirectoryPath(string root, string path)
    {
      // An absolute path is returned exactly as given, not normalized. Only the joined relative
      // case is normalized.
      return this.IsAbsolutePath(path) ? path : this.GetAbsoluteDirectoryPath(root, path);
    }

    public string EnsureAbsoluteFilePath(string root, string path)
    {
      return this.IsAbsolutePath(path) ? path : this.GetAbsoluteFilePath(root, path);
    }

    public string GetAbsoluteDirectoryPath(string root, string relativePath)
    {
      return this.NormalizeDirectoryPath(this.JoinDirectoryPath(root, relativePath));
    }

    public string GetAbsoluteFilePath(string root, string relativePath)
    {
      return this.NormalizeFilePath(this.JoinFilePath(root, relativePath));
    }

    public string GetRelativeDirectoryPath(string root, string path)
    {
      Assert.ArgumentCondition(this.IsNestedDirectoryPath(root, path), nameof(path), "The path should be located under the root.");

      // Example: the root "C:\site" and the path "C:/site/App_Data/" give "C:\site\App_Data".
      // Cutting off the root's 7 characters leaves "\App_Data", and the trim gives "App_Data". The
      // root itself gives "".
      return this.NormalizeDirectoryPath(path).Substring(this.NormalizeDirectoryPath(root).Length).TrimStart(Separator);
    }

    public string GetRelativeFilePath(string root, string path)
    {
      Assert.ArgumentCondition(this.IsNestedFilePath(root, path), nameof(path), "The path should be located under the root.");

      // The root is normalized as a directory so that its trailing separator is dropped before its
      // length is taken.
      return this.NormalizeFilePath(path).Substring(this.NormalizeDirectoryPath(root).Length).TrimStart(Separator);
    }

    public bool IsAbsolutePath(string path)
    {
      Assert.ArgumentNotNull(path, nameof(path));

      // The drive test is a letter followed by ':' at index 1.
      var hasDrive = path.Length > 1 && path[1] == ':' && char.IsLetter(path[0]);
      // Shares are recognised in both separator styles.
      var isShare = path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal);
      return hasDrive || isShare || (Separator == '/' && path.StartsWith("/", StringComparison.Ordinal));
    }

    public bool IsNestedDirectoryPath(string root, string path)
    {
      // A directory counts as nested in itself.
      return this.IsSameDirectoryPath(root, path) || this.IsNestedFilePath(root, path);
    }

    public bool IsNestedFilePath(string root, string path)
    {
      // The separator is trimmed and then added back, so "C:\site" gives "C:\site\" and a root
      // "C:\" stays "C:\". This also keeps "C:\site2" from matching "C:\site".
      var rootWithSeparator = this.NormalizeDirectoryPath(root).TrimEnd(Separator) + Separator;
      return this.NormalizeFilePath(path).StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase);
    }

    public bool IsSameDirectoryPath(string path1, string path2)
    {
      return string.Equals(this.NormalizeDirectoryPath(path1), this.NormalizeDirectoryPath(path2), StringComparison.OrdinalIgnoreCase);
    }

    public bool IsSameFilePath(string path1, string path2)
    {
      return string.Equals(this.NormalizeFilePath(path1), this.NormalizeFilePath(path2), StringComparison.OrdinalIgnoreCase);
    }

    public string JoinDirectoryPath(string path1, string path2)
    {
      return this.NormalizeDirectoryPath(this.Join(path1, path2));
    }

    public string JoinFilePath(string path1, string path2)
    {
      return this.NormalizeFilePath(this.Join(path1, path2));
    }

    /// <summary>
    /// Also drops a trailing separator, except from a root such as "C:\" or "/".
    /// </summary>
    public string NormalizeDirectoryPath(string path)
    {
      var normalized = this.NormalizeFilePath(path);
      var trimmed = normalized.TrimEnd(Separator);
      // Examples: "C:\a\" gives "C:\a". "C:\" trims to "C:", which ends with ':', so "C:\" is
      // kept. "/" trims to "", so "/" is kept.
      return trimmed.Length == 0 || trimmed.EndsWith(":", StringComparison.Ordinal) ? normalized : trimmed;
    }

    public string NormalizeFilePath(string path)
    {
      Assert.ArgumentNotNull(path, nameof(path));

      // Both characters are replaced, so mixed input such as "a/b\c" comes out with the platform's
      // one separator.
      return path.Replace('\\', Separator).Replace('/', Separator);
    }

    private string Join(string path1, string path2)
    {
      Assert.ArgumentNotNull(path1, nameof(path1));
      Assert.ArgumentNotNull(path2, nameof(path2));

      // Leading separators are removed so that "\data" lands under path1 rather than standing
      // alone. An empty path1 gives path2 without them.
      var relativePath = path2.TrimStart(Separators);
      if (path1.Length == 0)
      {
        return relativePath;
      }

      // Both separator kinds are trimmed because Join runs before any normalization.
      return path1.TrimEnd(Separators) + Separator + relativePath;
    }
  }
}
