/*
 * The hash and size stored for one file path, which GetFileHash and GetFileSize return.
 */
namespace Sitecore.ExpressMigration.Metadata.Models
{
    public class FileMetadata
    {
        public string Hash { get; set; }

        public long Size { get; set; }
    }
}
