using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Files.Filters;

namespace Sitecore.ExpressMigration.Core.Files
{
    /// <summary>
    /// A folder tree named by Key. Every path it takes is relative to RootFolder, and Filter
    /// decides which entries are hidden.
    /// </summary>
    public interface IKeyLocationProvider
    {
        IFileFilter Filter { get; }

        string Key { get; }

        string RootFolder { get; }

        bool DirectoryExists(string relativePath);

        bool FileExists(string relativePath);

        IReadOnlyCollection<string> GetDirectories(string relativeDirPath);

        /// <summary>
        /// Returns a hash of the file content, so files can be compared without reading both.
        /// </summary>
        string GetFileHash(string relativePath);

        [Obsolete("This API is deprecated and will be removed. Use GetFiles() and GetDirectories() API instead.")]
        IEnumerable<string> GetFilePaths();

        [Obsolete("This API is deprecated and will be removed. Use GetFiles() and GetDirectories() API instead.")]
        IEnumerable<string> GetFilePaths(string directory);

        /// <summary>
        /// Returns all non ignored files from a given directory.
        /// </summary>
        /// <param name="relativeDirPath">The directory path relative to the <see cref="RootFolder"/></param>
        /// <param name="searchPattern">This parameter supports patterns that have an '*' and or '?' character. The '*' character will match zero to unlimited characters. The '?' character will match only a single occurance of a single character.</param>
        IReadOnlyCollection<string> GetFiles(string relativeDirPath, string searchPattern);

        /// <summary>
        /// Size in bytes of the file at the relative path.
        /// </summary>
        long GetFileSize(string relativePath);
    }
}
