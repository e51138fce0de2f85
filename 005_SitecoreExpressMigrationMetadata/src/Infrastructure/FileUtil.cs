using System;
using System.IO;
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;

namespace Sitecore.ExpressMigration.Metadata.Infrastructure
{
    public class FileUtil : IFileUtil
    {
        /// <summary>
        /// Trailing backslash removed so callers can append a separator without doubling it.
        /// </summary>
        public string AppFolder => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');

        private readonly IFileSystem fileSystem;
        private readonly IPathHelper pathHelper;

        /// <summary>
        /// Uses the real disk; the other constructor accepts a substitute file system.
        /// </summary>
        public FileUtil()
            : this(new FileSystem(), new PathHelper())
        {
        }

        public FileUtil(IFileSystem fileSystem, IPathHelper pathHelper)
        {
            Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

            this.fileSystem = fileSystem;
            this.pathHelper = pathHelper;
        }

        /// <summary>
        /// Copy source file to dest file
        /// </summary>
        public void CopyFile(string sourceFileName, string destFileName)
        {
            Assert.ArgumentNotNullOrEmpty(sourceFileName, nameof(sourceFileName));
            Assert.ArgumentNotNullOrEmpty(destFileName, nameof(destFileName));

            var destinationFile = fileSystem.FileInfo.FromFileName(destFileName);

            // Directory is null only for a root path, which cannot hold a copied file.
            Assert.IsNotNull(destinationFile.Directory, "file.Directory is null!");

            // Creates missing parent folders first so the copy does not fail; an existing target
            // file is overwritten.
            destinationFile.Directory.Create();
            fileSystem.File.Copy(sourceFileName, destFileName, true);
        }

        /// <summary>
        /// Set-ups the folder at the given path.
        /// </summary>
        public void CreateFolder(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            if (fileSystem.Directory.Exists(path))
            {
                return;
            }

            fileSystem.Directory.CreateDirectory(path);
        }
        /// <summary>
        /// Creates a text file at the given path.
        /// </summary>
        public StreamWriter CreateTextFile(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));
            return fileSystem.File.CreateText(path);
        }

        /// <summary>
        /// Deletes the given file if it exists.
        /// </summary>
        public void DeleteFile(string fileName)
        {
            // Missing files are ignored, so deleting twice is harmless; a null name is not
            // asserted here.
            if (fileSystem.File.Exists(fileName))
            {
                fileSystem.File.Delete(fileName);
            }
        }

        /// <summary>
        /// Deletes the given folder.
        /// </summary>
        public void DeleteFolder(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            if (fileSystem.Directory.Exists(path))
            {
                // Recursive, so everything inside the folder is removed too.
                fileSystem.Directory.Delete(path, recursive: true);
            }
        }
        /// <summary>
        /// Ensures the absolute directory path.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="path">The path.</param>
        public string EnsureAbsoluteDirectoryPath(string root, string path)
        {
            Assert.ArgumentNotNullOrEmpty(root, nameof(root));
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            return pathHelper.EnsureAbsoluteDirectoryPath(root, path);
        }

        /// <summary>
        /// Adds extension to the file name if it is not there yet
        /// </summary>
        public string EnsureExtension(string fileName, string extension)
        {
            // Case-sensitive and culture-based check: "a.JSON" gets ".json" appended, giving
            // "a.JSON.json". Throws on null input.
            if (!fileName.EndsWith(extension))
            {
                fileName += extension;
            }
            return fileName;
        }

        /// <summary>
        /// Move folder from <paramref name="sourcePath"/> to <paramref name="destPath"/>
        /// </summary>
        public void MoveFolder(string sourcePath, string destPath)
        {
            Assert.ArgumentNotNullOrEmpty(sourcePath, nameof(sourcePath));
            Assert.ArgumentNotNullOrEmpty(destPath, nameof(destPath));

            // Fails if the destination already exists.
            fileSystem.Directory.Move(sourcePath, destPath);
        }

        /// <summary>
        /// Opens the text file.
        /// </summary>
        public StreamReader OpenTextFile(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));
            return fileSystem.File.OpenText(path);
        }

        /// <summary>
        /// Sets up the empty folder at the given path.
        /// </summary>
        public void SetupEmptyFolder(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            // Deleting first guarantees no leftover files from earlier runs remain.
            DeleteFolder(path);
            fileSystem.Directory.CreateDirectory(path);
        }
    }
}
