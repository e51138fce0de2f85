/*
 * Computes a string hash from the contents of a Stream.
 */
using System.IO;

namespace Sitecore.ExpressMigration.Core.Hashing
{
    public interface IHashEngine
    {
        string ComputeHash(Stream stream);
    }
}
