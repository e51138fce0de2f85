/*
 * Collects migration metadata in a list, in the order added, without checking for duplicates.
 * MigrationMetadata exposes that live list, so later additions appear in later enumerations, and
 * adding while enumerating throws.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    /// <summary>
    /// Default <see cref="IMigrationMetadataSource"/> implementation
    /// </summary>
    public class MigrationMetadataSource : IMigrationMetadataSource
    {
        public IEnumerable<IMigrationMetadata> MigrationMetadata => migrationMetadata;

        public void AddMetadata(IMigrationMetadata metadata)
        {
            Assert.ArgumentNotNull(metadata, nameof(metadata));
            migrationMetadata.Add(metadata);
        }

        private readonly List<IMigrationMetadata> migrationMetadata = new System.Collections.Generic.List<IMigrationMetadata>();
    }
}
