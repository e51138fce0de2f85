/*
 * Supplies the metadata of the available migrations.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Migration.Metadata
{
    public interface IMigrationMetadataSource
    {
        IEnumerable<IMigrationMetadata> MigrationMetadata { get; }
    }
}
