namespace Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction
{
    using System.IO;

    public interface IFileUtil
    {
        string AppFolder { get; }

        void CopyFile(string sourceFileName, string destFileName);

        void CreateFolder(string path);

        StreamWriter CreateTextFile(string path);

        void DeleteFile(string fileName);

        void DeleteFolder(string path);

        string EnsureAbsoluteDirectoryPath(string root, string path);

        string EnsureExtension(string fileName, string extension);

        void MoveFolder(string sourcePath, string destPath);

        StreamReader OpenTextFile(string path);

        /// <summary>
        /// Leaves an empty folder at the path, removing earlier content.
        /// </summary>
        void SetupEmptyFolder(string path);
    }
}
