/*
 * Computes the MD5 digest of a stream and returns it as hex text with no dashes. It serves as the
 * hash engine that ItemHashCalculator uses.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Hashing
{
    public class Md5HashEngine : IHashEngine
    {
        public string ComputeHash(Stream stream)
        {
            Assert.ArgumentNotNull(stream, nameof(stream));

            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(stream);
                // BitConverter gives uppercase pairs such as "0A-FF". Removing the dashes gives
                // "0AFF", so a full digest is 32 characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
