/*
 * Adds write operations to the read-only item provider: storing a blob from its chunks, deleting
 * an item, replacing an item's record, and replacing an item's workflow history with a given event
 * sequence.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Blobs;
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.Database
{
    public interface IItemDataProvider : IReadonlyItemDataProvider
    {
        void CreateBlob(ID blobId, IEnumerable<BlobChunk> blobChunks);

        void DeleteItem(ID itemId);

        void RewriteItem(ItemRecord itemRecord);

        void RewriteItemWorkflowHistory(ID itemId, IEnumerable<WorkflowEvent> events);
    }
}
