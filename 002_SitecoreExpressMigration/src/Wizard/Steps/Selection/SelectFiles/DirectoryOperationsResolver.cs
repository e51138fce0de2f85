/*
 * Turns a flat sequence of file operations into the entries of a file tree. Each file operation is
 * passed through first, marked as a file. Next comes one directory entry for each distinct pair of
 * location and ancestor directory seen among those files. Last comes one root entry per known
 * location, with an empty path and titled with that location's root folder. The directory set
 * fills up lazily while the files are enumerated, so directory entries only appear after the whole
 * input sequence has been consumed.
 */
using System.Collections.Generic;
using System.IO;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class DirectoryOperationsResolver : IDirectoryOperationsResolver
  {
    public IEnumerable<FileOperationInfo> GetFileAndDirectoryOperations(IEnumerable<FileOperation> fileOperations, LocationInfo locationInfo)
    {
      Assert.ArgumentNotNull(fileOperations, nameof(fileOperations));
      Assert.ArgumentNotNull(locationInfo, nameof(locationInfo));

      // LocFileKey compares both parts ignoring case, so "Bin\x" and "bin\X" under the same
      // location collapse into a single directory entry.
      HashSet<LocFileKey> directories = new HashSet<LocFileKey>();
      foreach (var operation in fileOperations)
      {
        foreach (var path in GetDirectories(operation.Path))
        {
          directories.Add(new LocFileKey(operation.LocationKey, path));
        }

        yield return new FileOperationInfo(operation, isDirectory: false);
      }

      foreach (var directory in directories)
      {
        yield return new FileOperationInfo(new FileOperation
        {
          Path = directory.Path,
          LocationKey = directory.LocationKey
        }, isDirectory: true);
      }

      // Root entries are the only entries with an empty path, which is how the root-finding
      // visitor and GetTitle recognise them.
      foreach (var locationKey in locationInfo.AllLocationKeys)
      {
        var locationRootOperation = new FileOperationInfo(new FileOperation
        {
          Path = string.Empty,
          LocationKey = locationKey
        }, isDirectory: true)
        {
          KnownTitle = locationInfo.GetLocationRoot(locationKey)
        };

        yield return locationRootOperation;
      }
    }

    /// <summary>
    /// For "a\b\c.txt" this yields "a\b" then "a", and stops once GetDirectoryName returns empty
    /// for a relative top level or null at a rooted path's root.
    /// </summary>
    private IEnumerable<string> GetDirectories(string path)
    {
      string currentPath = Path.GetDirectoryName(path);
      while (!currentPath.IsNullOrEmpty())
      {
        yield return currentPath;

        currentPath = Path.GetDirectoryName(currentPath);
      }
    }
  }
}
