namespace Sitecore.ExpressMigration.Core.Files.Filters
{
    /// <summary>
    /// Rules for ignoring files and directories. Register them with the Ignore methods, then query
    /// them with the Is methods.
    /// </summary>
    public interface IFileFilter
    {
        void IgnoreDirectory(string path);

        void IgnoreFile(string path);

        /// <summary>
        /// Ignores every path that starts with the given prefix, not only an exact match.
        /// </summary>
        void IgnoreFileByStartsWith(string path);

        /// <summary>
        /// Tells whether a directory path matches a registered directory ignore rule.
        /// </summary>
        bool IsDirectoryIgnored(string path);

        /// <summary>
        /// Checks if a given path for a file is ignored by __filter_configuration.xml file.
        /// Base path is always the root path of the Sitecore website.
        /// </summary>
        /// <param name="path">
        /// The relative or absolute path to a file to check against by-folder ignore filters.
        /// Can point to a non existing file.
        /// </param>
        /// <returns>A value indicating whether the specified path is ignored or not.</returns>
        bool IsFileIgnored(string path);
    }
}
