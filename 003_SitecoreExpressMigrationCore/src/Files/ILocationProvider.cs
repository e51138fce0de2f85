/*
 * Extends a readable location with deleting a file and writing a file from a source stream, both
 * addressed by relative path.
 */
using System.IO;

namespace Sitecore.ExpressMigration.Core.Files
{
    public interface ILocationProvider : IReadOnlyLocationProvider, IKeyLocationProvider
    {
        void DeleteFile(string relativePath);

        void WriteFile(string relativePath, Stream sourceStream);
    }
}
