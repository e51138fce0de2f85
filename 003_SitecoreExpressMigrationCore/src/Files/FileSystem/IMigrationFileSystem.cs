using System.Collections.Generic;
using System.IO;

namespace Sitecore.ExpressMigration.Core.Files.FileSystem
{
    /// <summary>
    /// Thin file-system abstraction, so file access can be replaced in tests.
    /// </summary>
    public interface IMigrationFileSystem
    {
        /// <summary>
        /// Copies from the current position of the source stream. The caller closes both streams.
        /// </summary>
        void CopyStream(Stream sourceStream, Stream destinationStream);

        void DeleteFile(string filePath);

        bool DirectoryExists(string directoryPath);

        bool FileExists(string filePath);

        /// <summary>
        /// Returns a collection of directories located in a specified directory.
        /// </summary>
        /// <param name="directoryPath">The path to the directory whose subdirectories are required.</param>
        IReadOnlyCollection<string> GetDirectories(string directoryPath);

        /// <summary>
        /// Returns a collection of files that matches a specified search pattern in a specified directory.
        /// </summary>
        /// <param name="directoryPath">The path to the directory to search.</param>
        /// <param name="searchPattern">The search string to match against the names of directories in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks), but it doesn't support regular expressions.</param>
        IReadOnlyCollection<string> GetFiles(string directoryPath, string searchPattern);

        long GetFileSize(string filePath);

        /// <summary>
        /// The caller disposes the returned stream.
        /// </summary>
        Stream OpenFileRead(string filePath);

        /// <summary>
        /// Opens the file for writing. The caller disposes the returned stream.
        /// </summary>
        Stream OpenFileWrite(string filePath);
    }
}
