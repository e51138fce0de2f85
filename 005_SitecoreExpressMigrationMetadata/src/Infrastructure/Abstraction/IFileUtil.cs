using System.IO;

namespace Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction
{
    /// <summary>
    /// File system operations used by the metadata serializer and archiver, kept behind an
    /// interface for substitution in tests.
    /// </summary>
    public interface IFileUtil
    {
        string AppFolder { get; }

        void CopyFile(string sourceFileName, string destFileName);

        void CreateFolder(string path);

        /// <summary>
        /// The caller owns and must dispose the returned writer.
        /// </summary>
        StreamWriter CreateTextFile(string path);

        void DeleteFile(string fileName);

        void DeleteFolder(string path);

        /// <summary>
        /// Join root and path and convert result to absolute path
        /// </summary>
        string EnsureAbsoluteDirectoryPath(string root, string path);

        string EnsureExtension(string fileName, string extension);

        void MoveFolder(string sourcePath, string destPath);

        /// <summary>
        /// The caller owns and must dispose the returned reader.
        /// </summary>
        StreamReader OpenTextFile(string path);

        /// <summary>
        /// Sets up the empty folder at the given path.
        /// </summary>
        void SetupEmptyFolder(string path);
    }
}
