using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files.Filters;
using Sitecore.ExpressMigration.Core.Hashing;

namespace Sitecore.ExpressMigration.Core.Files
{
  /// <summary>
  /// Reads, writes, hashes and lists files under one absolute root folder; every path callers pass
  /// in or get back is relative to that root.
  /// </summary>
  public class LocalLocationProvider : ILocationProvider, IReadOnlyLocationProvider, IKeyLocationProvider
  {
    protected readonly IFileSystem FileSystem;

    protected readonly IHashEngine HashEngine;
    protected readonly IPathHelper PathHelper;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalLocationProvider"/> class.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="rootFolder">The root folder.</param>
    /// <param name="filter">The filter.</param>
    /// <param name="hashEngine">The hash engine.</param>
    /// <param name="fileSystem">The file system implementation.</param>
    public LocalLocationProvider([NotNull]string key, [NotNull]string rootFolder, [NotNull]IFileFilter filter, [NotNull]IHashEngine hashEngine, [NotNull]IFileSystem fileSystem, [NotNull] IPathHelper pathHelper)
    {
      Assert.ArgumentNotNullOrEmpty(key, nameof(key));
      Assert.ArgumentNotNullOrEmpty(rootFolder, nameof(rootFolder));
      Assert.ArgumentNotNull(filter, nameof(filter));
      Assert.ArgumentNotNull(hashEngine, nameof(hashEngine));
      Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));
      Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));      

      this.Key = key;
      // The root is normalized before the absolute-path check, so the check sees the same form
      // that later path joins will use.
      this.RootFolder = pathHelper.NormalizeDirectoryPath(rootFolder);
      Assert.IsTrue(pathHelper.IsAbsolutePath(this.RootFolder), "Root folder should be absolute path.");

      this.Filter = filter;
      this.HashEngine = hashEngine;
      this.FileSystem = fileSystem;
      this.PathHelper = pathHelper;
    }    

    /// <summary>
    /// Gets the file filter.
    /// </summary>
    public IFileFilter Filter { get; }

    /// <summary>
    /// Gets the key.
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// Gets the root folder.
    /// </summary>
    public string RootFolder { get; }

    /// <inheritdoc />
    public virtual void DeleteFile(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

      var fileAbsolutePath = this.GetAbsoluteFilePath(relativePath);
      // The existence check makes deleting a missing file a no-op instead of an error.
      if (this.FileSystem.File.Exists(fileAbsolutePath))
      {
        this.FileSystem.File.Delete(fileAbsolutePath);
      }
    }    

    /// <inheritdoc />
    public bool FileExists(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));
      
      return this.FileSystem.File.Exists(this.GetAbsoluteFilePath(relativePath));
    }    

    /// <inheritdoc />
    public virtual string GetFileHash(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

      var fileAbsolutePath = this.GetAbsoluteFilePath(relativePath);
      // The stream is disposed right after hashing, so the file is not held open once the hash is
      // returned.
      using (var readStream = this.FileSystem.File.OpenRead(fileAbsolutePath))
      {
        return this.HashEngine.ComputeHash(readStream);
      }
    }

    /// <inheritdoc />
    public virtual IEnumerable<string> GetFilePaths()
    {
      // "\\" stands for the root itself, so this lists every file under RootFolder that the filter
      // keeps.
      return this.GetFilePaths("\\");
    }

    /// <inheritdoc />
    public virtual IEnumerable<string> GetFilePaths(string directory)
    {
      Assert.ArgumentNotNullOrEmpty(directory, nameof(directory));
      
      var directoryPath = this.PathHelper.GetAbsoluteDirectoryPath(this.RootFolder, directory);

      // Only the starting directory is checked for existence; a missing one yields an empty
      // sequence instead of throwing.
      return this.ProcessDirectory(directoryPath, true);
    }

    /// <inheritdoc />
    public virtual long GetFileSize(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

      var fileAbsolutePath = this.GetAbsoluteFilePath(relativePath);
      // The length comes from the file system abstraction, so a missing file surfaces as that
      // abstraction reports it.
      var fileInfo = this.FileSystem.FileInfo.FromFileName(fileAbsolutePath);
      return fileInfo.Length;
    }    

    /// <inheritdoc />
    public virtual Stream OpenFileRead(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

      var absolutePath = this.GetAbsoluteFilePath(relativePath);
      // The caller owns and must dispose the stream.
      return this.FileSystem.File.Open(absolutePath, FileMode.Open, FileAccess.Read);
    }    

    /// <inheritdoc />
    public bool DirectoryExists(string relativePath)
    {
      Assert.ArgumentNotNull(relativePath, nameof(relativePath));

      return this.FileSystem.Directory.Exists(this.PathHelper.GetAbsoluteDirectoryPath(this.RootFolder, relativePath));
    }

    /// <summary>
    /// Lists the directories directly under the given one that the filter keeps, as paths relative
    /// to RootFolder.
    /// </summary>
    public virtual IReadOnlyCollection<string> GetDirectories(string relativeDirPath)
    {
      Assert.ArgumentNotNull(relativeDirPath, nameof(relativeDirPath));

      var directoryPath = this.PathHelper.GetAbsoluteDirectoryPath(this.RootFolder, relativeDirPath);
      return this.FileSystem.Directory.GetDirectories(directoryPath)
        .Where(d => !this.Filter.IsDirectoryIgnored(d))
        .Select(d => this.PathHelper.GetRelativeDirectoryPath(this.RootFolder, d))
        .ToArray();
    }

    /// <summary>
    /// Lists the files directly in the given directory that match the pattern and that the filter
    /// keeps, as paths relative to RootFolder.
    /// </summary>
    public virtual IReadOnlyCollection<string> GetFiles(string relativeDirPath, string searchPattern)
    {
      Assert.ArgumentNotNull(relativeDirPath, nameof(relativeDirPath));
      Assert.ArgumentNotNull(searchPattern, nameof(searchPattern));

      var directoryPath = this.PathHelper.GetAbsoluteDirectoryPath(this.RootFolder, relativeDirPath);
      return this.FileSystem.Directory.GetFiles(directoryPath, searchPattern)
        .Where(f => !this.Filter.IsFileIgnored(f))
        .Select(f => this.PathHelper.GetRelativeFilePath(this.RootFolder, f))
        .ToArray();
    }

    /// <inheritdoc />
    public virtual void WriteFile(string relativePath, Stream sourceStream)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));
      Assert.ArgumentNotNull(sourceStream, nameof(sourceStream));

      // Disposing the destination flushes and closes it; the source stream is copied from its
      // current position and is left open for the caller.
      using (var destinationStream = this.GetWriteFileStream(relativePath))
      {
        sourceStream.CopyTo(destinationStream);
      }
    }

    /// <summary>
    /// Gets the absolute file path.
    /// </summary>
    /// <param name="relativePath">The relative path.</param>
    /// <returns>The absolute file path.</returns>
    protected string GetAbsoluteFilePath(string relativePath)
    {      
      return this.PathHelper.GetAbsoluteFilePath(this.RootFolder, relativePath);
    }

    /// <summary>
    /// Gets the write file stream.
    /// </summary>
    /// <param name="relativePath">The relative path.</param>
    /// <returns>The file stream to write to.</returns>
    protected Stream GetWriteFileStream(string relativePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

      var absolutePath = this.GetAbsoluteFilePath(relativePath);

      var directoryName = this.FileSystem.Path.GetDirectoryName(absolutePath);
      if(!this.FileSystem.Directory.Exists(directoryName))
      {
        // Missing parent folders are created first, because FileMode.Create creates only the file,
        // not its directories.
        this.FileSystem.Directory.CreateDirectory(directoryName);
      }
      
      // FileMode.Create truncates an existing file, so a write always replaces the whole previous
      // content.
      return this.FileSystem.File.Open(absolutePath, FileMode.Create, FileAccess.Write);
    }

    /// <summary>
    /// Processes the directory.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="checkExistence">if set to <c>true</c> check existence.</param>
    /// <returns>The list of the file paths.</returns>
    protected IEnumerable<string> ProcessDirectory(string directory, bool checkExistence)
    {
      Assert.ArgumentNotNullOrEmpty(directory, nameof(directory));

      if (checkExistence && !this.FileSystem.Directory.Exists(directory))
      {
        yield break;
      }

      var filesInDir = this.FileSystem.Directory.GetFiles(directory);
      foreach(var fileInDir in filesInDir)
      {
        // The filter receives absolute paths, while the yielded values are made relative to
        // RootFolder.
        if (this.Filter.IsFileIgnored(fileInDir))
        {
          continue;
        }

        yield return this.PathHelper.GetRelativeFilePath(this.RootFolder, fileInDir);
      }

      var directoriesInDir = this.FileSystem.Directory.GetDirectories(directory);
      foreach (var directoryInDir in directoriesInDir)
      {
        // An ignored directory is skipped together with everything below it.
        if (this.Filter.IsDirectoryIgnored(directoryInDir))
        {
          continue;
        }

        // Child directories come from GetDirectories and so exist at listing time, which is why
        // the existence check is skipped on recursion.
        foreach (var processedInnerFile in this.ProcessDirectory(directoryInDir, false))
        {
          yield return processedInnerFile;
        }
      }
    }    
  }
}
