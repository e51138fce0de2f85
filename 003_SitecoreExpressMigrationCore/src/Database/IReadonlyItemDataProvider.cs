/*
 * Gives read-only access to stored items, blobs and workflow history. Items can be looked up by
 * ID, by parent, by parent and name, by shared field value or by template, and a parent mapping
 * can be read. An ItemRow can be expanded into a full ItemRecord through the second GetItemRecord
 * overload. Blob chunks come as a count or as an IEnumerable, while most other lookups return a
 * List.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Blobs;
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.Database
{
    public interface IReadonlyItemDataProvider
    {
        int GetBlobChunkCount(ID blobId);

        IEnumerable<BlobChunk> GetBlobChunksLazy(ID blobId);

        List<ItemRow> GetChildItemRows(ID parentId);

        List<ItemRow> GetChildItemRowsByName(ID parentId, string name);

        List<ID> GetItemIdsBySharedFieldValue(ID fieldId, string fieldValue);

        List<ID> GetItemIdsByTemplateId(ID templateId);

        List<ItemParentMapping> GetItemParentMapping();

        ItemRecord GetItemRecord(ID itemId);

        ItemRecord GetItemRecord(ItemRow itemRow);

        ItemRow GetItemRow(ID itemId);

        List<ItemRow> GetItemRows(IList<ID> itemIds);

        IReadOnlyCollection<WorkflowEvent> GetItemWorkflowHistory(ID itemId);

        bool ItemExists(ID itemId);
    }
}
