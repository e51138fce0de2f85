/*
 * Packs a folder into a .zip file and unpacks one into a folder with System.IO.Compression, using
 * IFileUtil to add the ".zip" extension and to manage files and folders.
 */
using System.IO.Compression;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;

namespace Sitecore.ExpressMigration.Metadata.Infrastructure
{
    public class ZipArchiver : IArchiver
    {
        private readonly IFileUtil fileUtil;

        public ZipArchiver(IFileUtil fileUtil)
        {
            Assert.ArgumentNotNull(fileUtil, nameof(fileUtil));
            this.fileUtil = fileUtil;
        }

        public void CreateArchive(string sourceDirectoryName, string archiveFileName)
        {
            Assert.ArgumentNotNullOrEmpty(sourceDirectoryName, nameof(sourceDirectoryName));
            Assert.ArgumentNotNullOrEmpty(archiveFileName, nameof(archiveFileName));

            archiveFileName = fileUtil.EnsureExtension(archiveFileName, ".zip");
            // ZipFile.CreateFromDirectory throws IOException when the archive already exists, so
            // any old archive is deleted first.
            fileUtil.DeleteFile(archiveFileName);

            ZipFile.CreateFromDirectory(sourceDirectoryName, archiveFileName);
        }

        public void Extract(string archiveFileName, string destinationDirectoryName)
        {
            Assert.ArgumentNotNullOrEmpty(archiveFileName, nameof(archiveFileName));
            Assert.ArgumentNotNullOrEmpty(destinationDirectoryName, nameof(destinationDirectoryName));

            archiveFileName = fileUtil.EnsureExtension(archiveFileName, ".zip");

            // The destination is created if missing. ExtractToDirectory still throws IOException
            // if an entry's file already exists there.
            fileUtil.CreateFolder(destinationDirectoryName);
            ZipFile.ExtractToDirectory(archiveFileName, destinationDirectoryName);
        }
    }
}
