/*
 * Abstracts creating an archive from a folder and extracting an archive into a folder.
 */
namespace Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction
{
    public interface IArchiver
    {
        void CreateArchive(string sourceDirectoryName, string archiveFileName);

        void Extract(string archiveFileName, string destinationDirectoryName);
    }
}
