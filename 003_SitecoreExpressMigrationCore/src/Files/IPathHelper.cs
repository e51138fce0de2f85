/*
 * Provides path utilities for working against a root. They convert between relative and absolute
 * forms, join, normalize, compare paths and test whether a path is nested under a root. Every
 * operation except IsAbsolutePath comes as a Directory and a File variant, so callers pick the
 * variant that matches the kind of path they hold.
 */
namespace Sitecore.ExpressMigration.Core.Files
{
    public interface IPathHelper
    {
        /// <summary>
        /// Unlike the GetAbsolute methods, which take a relativePath, the Ensure methods accept any
        /// path together with the root.
        /// </summary>
        string EnsureAbsoluteDirectoryPath(string root, string path);

        string EnsureAbsoluteFilePath(string root, string path);

        string GetAbsoluteDirectoryPath(string root, string relativePath);

        string GetAbsoluteFilePath(string root, string relativePath);

        string GetRelativeDirectoryPath(string root, string path);

        string GetRelativeFilePath(string root, string path);

        bool IsAbsolutePath(string path);

        bool IsNestedDirectoryPath(string root, string path);

        bool IsNestedFilePath(string root, string path);

        bool IsSameDirectoryPath(string path1, string path2);

        bool IsSameFilePath(string path1, string path2);

        string JoinDirectoryPath(string path1, string path2);

        string JoinFilePath(string path1, string path2);

        string NormalizeDirectoryPath(string path);

        string NormalizeFilePath(string path);
    }
}
