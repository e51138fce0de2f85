/*
 * Adds opening a file for reading, by relative path, to a keyed location provider.
 */
using System.IO;

namespace Sitecore.ExpressMigration.Core.Files
{
    public interface IReadOnlyLocationProvider : IKeyLocationProvider
    {
        Stream OpenFileRead(string relativePath);
    }
}
