/*
 * Answers file and directory questions for one location (Key, RootFolder) from a flat dictionary
 * of file metadata keyed by backslash-separated paths relative to the metadata folder, so no
 * folder is listed on disk. Every public query first turns its input into such a key with
 * EnsureRelativePath and then matches keys by prefix. Directories exist only as key prefixes, and
 * Filter is asked about each path after it is rejoined to the metadata folder. FileExists and
 * GetFile look keys up exactly, so they find only keys stored in lower case, while the prefix
 * queries ignore case. The dictionary loads lazily from the Files entry and is then shared by all
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Files.Filters;
using Sitecore.ExpressMigration.Metadata.Domain;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;
using Sitecore.ExpressMigration.Metadata.Models;

namespace Sitecore.ExpressMigration.Metadata.Domain.Providers
{
    public class MetadataLocationProvider : IKeyLocationProvider
    {
        private readonly Lazy<Dictionary<string, FileMetadata>> metadataLazy;
        private readonly string metadataPath;
        private readonly string relativeRootPath;
        private readonly IMetadataSerializer serializer;

        public IFileFilter Filter { get; }

        public string Key { get; }

        public string RootFolder { get; }

        protected Dictionary<string, FileMetadata> Metadata => metadataLazy.Value;

        public MetadataLocationProvider(string metadataPath, string key, string rootFolder, IMetadataSerializer serializer)
        {
            Assert.ArgumentNotNullOrEmpty(metadataPath, nameof(metadataPath));
            Assert.ArgumentNotNullOrEmpty(key, nameof(key));
            Assert.ArgumentNotNullOrEmpty(rootFolder, nameof(rootFolder));
            Assert.ArgumentNotNull(serializer, nameof(serializer));

            // Both paths are lower-cased so that the plain Replace calls and dictionary lookups
            // below match regardless of input casing; the files are read from the path as given.
            this.metadataPath = metadataPath.ToLower();
            this.serializer = serializer;
            Key = key;
            RootFolder = rootFolder.ToLower();
            // Strips the metadata folder prefix from the root, e.g. "c:\meta" and
            // "c:\meta\website" give "website"; written with '\' as the keys are.
            relativeRootPath = RootFolder.Replace(this.metadataPath, string.Empty).Replace('/', '\\').Trim('\\');
            Filter = new FileFilter();
            // ExecutionAndPublication lets concurrent first callers share a single load of the
            // dictionary.
            metadataLazy = new Lazy<Dictionary<string, FileMetadata>>(() => LoadMetadata(metadataPath), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        private static string EnsureTrailingBackslash(string value)
        {
            // An empty value stays empty, so an empty root adds no stray "\" prefix; "bin" becomes
            // "bin\" and "bin\" is unchanged.
            if (value.Length == 0 || value.Last() == '\\')
            {
                return value;
            }
            return value + '\\';
        }

        public bool DirectoryExists(string relativePath)
        {
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));
            // The trailing backslash stops "bin" from matching a key such as "binary\x". Any key
            // at any depth below the folder makes the folder exist.
            var normalizedPath = EnsureTrailingBackslash(EnsureRelativePath(relativePath));
            return Metadata.Keys.Any(p => p.StartsWithOrdinalIgnoreCase(normalizedPath)) && !Filter.IsDirectoryIgnored(Path.Combine(metadataPath, normalizedPath));
        }

        public bool FileExists(string relativePath)
        {
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

            var filePath = EnsureRelativePath(relativePath);
            return Metadata.ContainsKey(filePath) && !Filter.IsFileIgnored(Path.Combine(metadataPath, filePath));
        }

        public IReadOnlyCollection<string> GetDirectories(string relativeDirPath)
        {
            Assert.ArgumentNotNull(relativeDirPath, nameof(relativeDirPath));

            var fullRelativeDirectoryPath = EnsureTrailingBackslash(EnsureRelativePath(relativeDirPath));
            // Length of the prefix, after which the next backslash marks where the immediate
            // subfolder's name ends.
            var currentDirPathLength = fullRelativeDirectoryPath.Length;

            // The query keeps keys below the folder that still contain a backslash after the
            // prefix, then cuts out the first segment. For example, for "website\" the keys
            // "website\bin\a.dll", "website\bin\b.dll" and "website\web.config" yield only "bin\":
            // the first two give "bin" once after the case-insensitive Distinct, and web.config
            // lies directly in the folder.
            var filePaths = Metadata.Select(kv => kv.Key)
                .Where(f => f.StartsWith(fullRelativeDirectoryPath, StringComparison.InvariantCultureIgnoreCase) && f.IndexOf('\\', currentDirPathLength) > -1)
                .Where(f => !Filter.IsDirectoryIgnored(Path.Combine(metadataPath, f)))
                .Select(f => new
                {
                    fullName = f,
                    fullRelativePathLength = currentDirPathLength,
                    rootPathEndPos = f.IndexOf('\\', currentDirPathLength)
                })
                .Select(x => x.fullName.Substring(x.fullRelativePathLength, x.rootPathEndPos - x.fullRelativePathLength))
                .Distinct(StringComparer.InvariantCultureIgnoreCase)
                .Select(EnsureTrailingBackslash)
                .ToArray();

            return filePaths;
        }

        public string GetFileHash(string relativePath)
        {
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));
            // GetFile throws FileNotFoundException when the path has no entry.
            return GetFile(relativePath).Hash;
        }

        /// <summary>
        /// Paths relative to RootFolder with the platform's separator, as the source side lists
        /// them: the keys of a location below the metadata root lose that location's prefix.
        /// </summary>
        public IEnumerable<string> GetFilePaths()
        {
            var rootPrefix = EnsureTrailingBackslash(relativeRootPath);
            // For example, with root "website" the key "website\bin\a.dll" becomes "bin\a.dll"
            // with the platform separator. With an empty root the prefix is empty and every key is
            // returned whole.
            return GetFilePaths(rootPrefix).Select(path => path.Substring(rootPrefix.Length).Replace('\\', Path.DirectorySeparatorChar));
        }

        public IEnumerable<string> GetFilePaths(string directory)
        {
            Assert.ArgumentNotNull(directory, nameof(directory));

            directory = EnsureRelativePath(directory);

            // Matches keys at any depth under the prefix, with no trailing backslash added. Each
            // key is checked against both the file filter and the directory filter using its full
            // path.
            return Metadata.Keys
                .Where(path => path.StartsWithOrdinalIgnoreCase(directory) && !Filter.IsFileIgnored(Path.Combine(metadataPath, path)) && !Filter.IsDirectoryIgnored(Path.Combine(metadataPath, path)));
        }

        public IReadOnlyCollection<string> GetFiles(string relativeDirPath, string searchPattern)
        {
            Assert.ArgumentNotNull(relativeDirPath, nameof(relativeDirPath));
            Assert.ArgumentNotNull(searchPattern, nameof(searchPattern));

            var fullRelativeDirectoryPath = EnsureTrailingBackslash(EnsureRelativePath(relativeDirPath));

            // An empty pattern is treated like "*", which skips the regex below.
            if (string.IsNullOrEmpty(searchPattern))
            {
                searchPattern = "*";
            }

            // Only direct children pass, meaning keys with no backslash after the folder prefix,
            // and they are returned as bare file names.
            var filePaths = Metadata.Select(kv => kv.Key)
                .Where(f => f.StartsWith(fullRelativeDirectoryPath, StringComparison.InvariantCultureIgnoreCase) && f.IndexOf('\\', fullRelativeDirectoryPath.Length) == -1)
                .Where(f => !Filter.IsFileIgnored(Path.Combine(metadataPath, f)))
                .Select(x => x.Substring(fullRelativeDirectoryPath.Length));

            if (!string.Equals("*", searchPattern, StringComparison.OrdinalIgnoreCase))
            {
                // Regex.Escape turns * and ? into \* and \?, which then become .* and a single
                // dot. The pattern is anchored and ignores case, so "*.dll" gives "^.*\.dll$",
                // which matches "A.dll" but not "a.dll.config".
                var patternRegExp = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(searchPattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                filePaths = filePaths.Where(x => patternRegExp.IsMatch(x));
            }

            return filePaths.ToArray();
        }

        public long GetFileSize(string relativePath)
        {
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));
            return GetFile(relativePath).Size;
        }

        /// <summary>
        /// Accepts absolute or relative paths and always yields a lower-cased path under the root,
        /// with '\' separators as in the keys, e.g. "Bin/A.dll" becomes "website\bin\a.dll".
        /// </summary>
        private string EnsureRelativePath(string path)
        {
            // Every occurrence of the lower-cased metadata folder is removed, so absolute paths
            // under it become relative. Forward slashes turn into backslashes and leading
            // backslashes are dropped.
            path = path.ToLower().Replace(metadataPath, string.Empty).Replace('/', '\\').TrimStart('\\');

            // The root prefix is added only when it is missing: "bin\a.dll" becomes
            // "website\bin\a.dll", while "website\bin\a.dll" stays as it is.
            if (!path.StartsWith(relativeRootPath))
            {
                path = EnsureTrailingBackslash(relativeRootPath) + path;
            }

            return path;
        }

        private FileMetadata GetFile(string path)
        {
            path = EnsureRelativePath(path);

            var fileMetadata = Metadata.GetValueOrNull(path);

            // The message shows the normalized path that was looked up, not the caller's input.
            if (fileMetadata == null)
            {
                throw new FileNotFoundException($"Unable to find the \"{path}\" file.");
            }

            return fileMetadata;
        }

        private Dictionary<string, FileMetadata> LoadMetadata(string metadataFolder)
        {
            // A single shared file lists every location's files; each provider sees only its own
            // through the root prefix.
            var fileName = Path.Combine(metadataFolder, FileNames.Files);
            return serializer.ReadFromFile<Dictionary<string, FileMetadata>>(fileName);
        }
    }
}
