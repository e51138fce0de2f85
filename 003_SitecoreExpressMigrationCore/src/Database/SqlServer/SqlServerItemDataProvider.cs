/*
 * Reads and writes content items, their field values, blob chunks and workflow history in SQL
 * Server through an IDbQueryRunner, passing Dapper parameter objects. Reads go through Query, and
 * each public write runs inside one Execute call whose transaction is handed to every
 * ExecuteNested statement, so a delete and the inserts after it share that transaction. An item
 * record is built in two steps: its row is fetched from Items, then the three field tables are
 * unioned into one result, tagged by a type mark and filtered for corrupt rows. Blobs are written
 * and read back in groups of BlobPageSize chunks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Blobs;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Helpers;

namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    public class SqlServerItemDataProvider : IItemDataProvider, IReadonlyItemDataProvider
    {
        #region Fields

        /// <summary>
        /// GetItemRows throws on more than this many ids, so callers with larger sets must split
        /// them into batches of at most 1000 themselves.
        /// </summary>
        protected const int InClauseLimit = 1000;

        private static readonly string DeleteItemQuery = @"DELETE FROM [Items] WHERE [Items].[ID] = @id;
        DELETE FROM [SharedFields] WHERE [SharedFields].[ItemId] = @id;
        DELETE FROM [UnversionedFields] WHERE [UnversionedFields].[ItemId] = @id;
        DELETE FROM [VersionedFields] WHERE [VersionedFields].[ItemId] = @id;";

        /// <summary>
        /// ID is aliased to ItemId so the column maps onto ItemRow.ItemId. Callers append their own
        /// WHERE clause to this text.
        /// </summary>
        private static readonly string ItemRecordSelectorQuery = "SELECT [ID] as [ItemId], [Name], [TemplateID], [MasterID], [ParentID], [Created], [Updated] FROM [Items]";

        private readonly IDbQueryRunner dbQueryRunner;
        private readonly ILogger logger;
        #endregion

        #region Properties

        /// <summary>
        /// Sets both the chunk group size that CreateBlob inserts per call and the page size
        /// GetBlobChunksLazy reads per query.
        /// </summary>
        private int BlobPageSize { get; }

        #endregion

        #region Constructors

        public SqlServerItemDataProvider(IDbQueryRunner dbQueryRunner) : this(dbQueryRunner, ServiceLocator.Logger)
        {
        }

        public SqlServerItemDataProvider(IDbQueryRunner dbQueryRunner, ILogger logger)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
            Assert.ArgumentNotNull(logger, nameof(logger));

            this.dbQueryRunner = dbQueryRunner;
            this.logger = logger;
            this.BlobPageSize = 10;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces a blob's content: existing chunks for blobId are deleted and the new ones are
        /// inserted in the same transaction. The Select is lazy, so the caller's chunks are first
        /// enumerated inside the transaction.
        /// </summary>
        public virtual void CreateBlob(ID blobId, IEnumerable<BlobChunk> blobChunks)
        {
            Assert.ArgumentNotNull(blobId, nameof(blobId));
            Assert.ArgumentNotNull(blobChunks, nameof(blobChunks));

            var mappedBlobChunks = blobChunks.Select(chunk => new
                                                                  {
                                                                      chunk.Id, chunk.BlobId, chunk.Index, chunk.Data, chunk.Created
                                                                  });

            this.dbQueryRunner.Execute(tr =>
                                  {
                                      this.dbQueryRunner.ExecuteNested(tr, "DELETE FROM [Blobs] WHERE [BlobId] = @blobId", new { blobId = blobId });
                                      // Each group of up to BlobPageSize mapped chunks is passed
                                      // as the parameter set of one ExecuteNested call.
                                      foreach (var c in mappedBlobChunks.ToPartitionsWithBackgroundPrefetch(BlobPageSize))
                                      {
                                          this.dbQueryRunner.ExecuteNested(tr, "INSERT INTO [Blobs] ([Id], [BlobId], [Index], [Data], [Created]) VALUES(@id, @blobId, @index, @data, @created)", c);
                                      }
                                  });
        }

        public virtual void DeleteItem(ID itemId)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            this.dbQueryRunner.Execute(tr => this.DeleteItemImpl(itemId, tr));
        }

        /// <summary>
        /// COUNT(*) always yields one row, so First does not fail; a blob with no chunks gives 0.
        /// </summary>
        public virtual int GetBlobChunkCount(ID blobId)
        {
            return
                this.dbQueryRunner.Query<int>("SELECT COUNT(*) FROM [Blobs] WHERE [BlobId] = @blobId", new { blobId = blobId })
                    .First();
        }

        /// <summary>
        /// An iterator: no query runs until the caller enumerates it, and each page is fetched only
        /// after the previous page has been consumed.
        /// </summary>
        public virtual IEnumerable<BlobChunk> GetBlobChunksLazy(ID blobId)
        {
            Assert.ArgumentNotNull(blobId, nameof(blobId));

            var pageIndex = 0;
            var pageSize = this.BlobPageSize;
            List<BlobChunk> page;
            // Stops at the first page shorter than pageSize. With 25 chunks and a size of 10,
            // pages of 10, 10 and 5 are read and the loop ends. With exactly 20 chunks a third
            // query returns 0 rows before it ends.
            do
            {
                page = this.GetBlobChunks(blobId, pageIndex, pageSize);
                foreach (var c in page)
                {
                    yield return c;
                }

                pageIndex++;
            } while (page.Count == pageSize);
        }

        public virtual List<ItemRow> GetChildItemRows(ID parentId)
        {
            Assert.ArgumentNotNull(parentId, nameof(parentId));

            // Returns an empty list when the parent has no children.
            var sql = ItemRecordSelectorQuery + " WHERE [ParentId] = @parentId";

            return this.dbQueryRunner.Query<ItemRow>(sql, new { parentId = parentId });
        }

        public virtual List<ItemRow> GetChildItemRowsByName(ID parentId, string name)
        {
            Assert.ArgumentNotNull(parentId, nameof(parentId));

            // Name is compared exactly as the database collation compares it; several rows can
            // match.
            var sql = ItemRecordSelectorQuery + " WHERE [ParentId] = @parentId AND [Name] = @name";

            return this.dbQueryRunner.Query<ItemRow>(sql, new { parentId = parentId, name = name });
        }

        public List<ID> GetItemIdsBySharedFieldValue(ID fieldId, string fieldValue)
        {
            Assert.ArgumentNotNull(fieldId, nameof(fieldId));
            // An empty value is rejected here, so this cannot look up items whose shared field is
            // empty.
            Assert.ArgumentNotNullOrEmpty(fieldValue, nameof(fieldValue));

            return
                this.dbQueryRunner.Query<ID>(
                    "SELECT [ItemId] FROM [SharedFields] WHERE [FieldId] = @fieldId AND [Value] = @fieldValue",
                    new { fieldId = fieldId, fieldValue = fieldValue });
        }

        public List<ID> GetItemIdsByTemplateId(ID templateId)
        {
            Assert.ArgumentNotNull(templateId, nameof(templateId));

            return
                this.dbQueryRunner.Query<ID>(
                    "SELECT [ID] FROM [Items] WHERE [TemplateId] = @templateId",
                    new { templateId = templateId });
        }

        /// <summary>
        /// Reads the ID and parent of every item with no filter, so the cost grows with the whole
        /// Items table.
        /// </summary>
        public virtual List<ItemParentMapping> GetItemParentMapping()
        {
            return this.dbQueryRunner.Query<ItemParentMapping>("SELECT [ID], [ParentID] FROM [Items]", null);
        }

        public virtual ItemRecord GetItemRecord(ID itemId)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));

            // GetItemRow asserts that the row exists, so an unknown id fails here before any field
            // query runs.
            var itemRow = this.GetItemRow(itemId);

            return this.GetItemRecord(itemRow);
        }

        public virtual ItemRecord GetItemRecord(ItemRow itemRow)
        {
            Assert.ArgumentNotNull(itemRow, nameof(itemRow));

            // Shared rows get a NULL Language and Version -1, and unversioned rows get Version -1,
            // so all three tables fit one column list. The outer WHERE applies the item filter to
            // the combined set.
            const string sql = @"SELECT [Id], [FieldId], [FieldType], [Language], [Version], [Value], [Created], [Updated]
             FROM (
                SELECT [Id], [ItemId], [FieldId], @shared_mark as [FieldType], NULL as [Language], -1 as [Version], [Value], [Created], [Updated]
                FROM [SharedFields]

                UNION ALL
                SELECT [Id], [ItemId], [FieldId], @unversioned_mark as [FieldType], [Language], -1 as [Version], [Value], [Created], [Updated]
                FROM [UnversionedFields]

                UNION ALL
                SELECT [Id], [ItemId], [FieldId], @versioned_mark as [FieldType], [Language], [Version], [Value], [Created], [Updated]
                FROM [VersionedFields]
             ) as temp
   
             WHERE [ItemId] = @id";

            // The type marks 1, 2 and 3 are passed as parameters and come back as each row's
            // FieldType. Both Where filters are deferred LINQ, so their warnings are logged when
            // the sequence is enumerated, not when this line runs.
            var fields =
                this.dbQueryRunner.Query<FieldRow>(sql, new { id = itemRow.ItemId, shared_mark = 1, unversioned_mark = 2, versioned_mark = 3 })
                    .Where(f =>
                           {
                               // Shared rows are exempt because the query itself gives them a NULL
                               // language. Any unversioned or versioned row without a language is
                               // dropped.
                               if (!f.IsShared && string.IsNullOrEmpty(f.Language))
                               {
                                   this.logger.Warn($"Corrupted {f.FieldType} field ({f.Id}) of '{itemRow.Name}' item is ignored (Language = '{f.Language}').");
                                   return false;
                               }

                               return true;
                           })
                    .Where(f =>
                           {
                               // Unversioned and shared rows carry -1 by construction, so only
                               // versioned rows are checked, and a version of 0 or less is
                               // dropped.
                               if (f.IsVersioned && f.Version <= 0)
                               {
                                   this.logger.Warn($"Corrupted {f.FieldType} field ({f.Id}) of '{itemRow.Name}' item is ignored (Version = {f.Version}).");
                                   return false;
                               }

                               return true;
                           });

            return new ItemRecord(itemRow, fields);
        }

        public ItemRow GetItemRow(ID itemId)
        {
            // Reuses the batched lookup with a single id; FirstOrDefault yields null when nothing
            // matches, and the assert turns that into a not-found failure.
            var row = this.GetItemRows(new[] { itemId }).FirstOrDefault();
            Assert.IsNotNull(row, Messages.ItemWithIdNotFound.FormatWith(itemId));
            return row;
        }

        public virtual List<ItemRow> GetItemRows(IList<ID> itemIds)
        {
            Assert.ArgumentNotNull(itemIds, nameof(itemIds));

            // Checked before any query runs, so an oversized batch never reaches the database.
            if (itemIds.Count > InClauseLimit)
            {
                throw new ArgumentException(
                    $"You cannot access more than {InClauseLimit} items at once. Use partitioning and retrieve data by chunks.",
                    nameof(itemIds));
            }

            // Only the Guid of each ID is sent. Dapper expands the "in @ids" list into one SQL
            // parameter per value.
            var @params = new DynamicParameters();
            @params.Add("ids", itemIds.Select(x => x.Guid));

            return this.dbQueryRunner.Query<ItemRow>(ItemRecordSelectorQuery + " WHERE [ID] in @ids", @params);
        }

        public IReadOnlyCollection<WorkflowEvent> GetItemWorkflowHistory(ID itemId)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));

            // Ordering by [Sequence] returns events in the order the table numbers them, not in
            // order of the [Date] column.
            const string sql = @"SELECT [Language], [Version], [OldState], [NewState], [Text], [User], [Date] FROM [WorkflowHistory] WHERE [ItemId] = @itemId ORDER BY [Sequence]";

            return this.dbQueryRunner.Query<WorkflowEvent>(sql, new { itemId = itemId });
        }

        public bool ItemExists(ID itemId)
        {
            // Loads the matching IDs into a list and reports whether it has any entries.
            var items =
                this.dbQueryRunner.Query<Guid>(
                    "SELECT [ID] FROM [Items] WHERE [ID] = @id",
                    new { id = itemId });

            return items.Count > 0;
        }

        public virtual void RewriteItem(ItemRecord itemRecord)
        {
            Assert.ArgumentNotNull(itemRecord, nameof(itemRecord));

            // The cleanup of the old copy and the insert of the new rows run in one transaction.
            this.dbQueryRunner.Execute(tr => this.CleanupAndCreateItemImpl(itemRecord, tr));
        }

        public void RewriteItemWorkflowHistory(ID itemId, IEnumerable<WorkflowEvent> events)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            Assert.ArgumentNotNull(events, nameof(events));

            // Clears all history for the item and then inserts the given events. The itemId
            // argument is used for every row, whatever item an event came from.
            this.dbQueryRunner.Execute(tr =>
                                  {
                                    this.dbQueryRunner.ExecuteNested(tr, "DELETE FROM [WorkflowHistory] WHERE [ItemID] = @itemId", new { itemId = itemId });

                                    this.dbQueryRunner.ExecuteNested(tr, @"INSERT INTO [WorkflowHistory] ([ItemId], [Language], [Version], [OldState], [NewState], [Text], [User], [Date]) VALUES(@itemId, @language, @version, @oldState, @newState, @text, @user, @date)",
                                      events.Select(x => new { itemId = itemId, x.Language, x.Version, x.OldState, x.NewState, x.Text, x.User, x.Date }));
                                  });
        }

        #endregion

        #region Protected members

        /// <summary>
        /// The item row is written first because that step also deletes the earlier copy's field
        /// rows. Fields are then grouped by FieldType and each group goes to its own table.
        /// </summary>
        protected virtual void CleanupAndCreateItemImpl(ItemRecord itemRecord, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemRecord, nameof(itemRecord));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            this.CleanupAndInsertItemRow(itemRecord.ItemDefinition, transaction);

            foreach (var grouping in itemRecord.Fields.GroupBy(x => x.FieldType))
            {
                // There is no default branch, so a FieldType other than these three values is not
                // written.
                switch (grouping.Key)
                {
                    case FieldRowType.Shared:
                        this.InsertSharedFields(itemRecord.ItemDefinition.ItemId, grouping, transaction);
                        break;
                    case FieldRowType.Unversioned:
                        this.InsertUnversionedFields(itemRecord.ItemDefinition.ItemId, grouping, transaction);
                        break;
                    case FieldRowType.Versioned:
                        this.InsertVersionedFields(itemRecord.ItemDefinition.ItemId, grouping, transaction);
                        break;
                }
            }
        }

        protected virtual void CleanupAndInsertItemRow(ItemRow itemRow, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemRow, nameof(itemRow));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            // If the item already exists, its row and all its field rows are deleted before the
            // insert. This makes a rewrite replace the stored fields rather than merge with them,
            // because without it old field rows would stay beside the new ones.
            var sql = $@"IF EXISTS (SELECT [ID] FROM [Items] WHERE [ID] = @id) BEGIN {DeleteItemQuery} END;

           INSERT INTO [Items] (ID, Name, TemplateID, MasterID, ParentID, Created, Updated) 
           VALUES (@id, @name, @templateId, @masterId, @parentId, @created, @updated);";

            var @params = new
                          {
                              id = itemRow.ItemId,
                              name = itemRow.Name,
                              templateId = itemRow.TemplateId,
                              masterId = itemRow.MasterId,
                              parentId = itemRow.ParentId,

                              created = itemRow.Created,
                              updated = itemRow.Updated
                          };

            // Runs on the caller's transaction, so it is committed or rolled back together with
            // the field inserts that follow.
            this.dbQueryRunner.ExecuteNested(transaction, sql, @params);
        }

        protected virtual void DeleteItemImpl(ID itemId, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            // Runs on the caller's transaction; an id with no rows makes all four deletes affect
            // nothing.
            this.dbQueryRunner.ExecuteNested(transaction, DeleteItemQuery, new { id = itemId });
        }

        /// <summary>
        /// The itemId argument is written instead of any item id on the field rows. Shared rows
        /// have no Language or Version column, so those values are not stored.
        /// </summary>
        protected virtual void InsertSharedFields(ID itemId, IEnumerable<FieldRow> fields, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            Assert.ArgumentNotNull(fields, nameof(fields));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            const string sql = @"INSERT INTO [SharedFields] (Id, ItemId, FieldId, Value, Created, Updated) 
                  VALUES (@id, @itemId, @fieldId, @value, @created, @updated)";

            var rows = fields.Select(
                field =>
                new { id = field.Id, itemId = itemId, fieldId = field.FieldId, value = field.Value, created = field.Created, updated = field.Updated });

            this.dbQueryRunner.ExecuteNested(transaction, sql, rows);
        }

        /// <summary>
        /// Like the shared insert but also stores Language; Version is not stored for this table.
        /// </summary>
        protected virtual void InsertUnversionedFields(ID itemId, IEnumerable<FieldRow> fields, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            Assert.ArgumentNotNull(fields, nameof(fields));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            const string sql = @"INSERT INTO [UnversionedFields] (Id, ItemId, Language, FieldId, Value, Created, Updated) 
                  VALUES (@id, @itemId, @language, @fieldId, @value, @created, @updated)";

            var rows =
                fields.Select(
                    field =>
                    new
                        {
                            id = field.Id,
                            itemId,
                            language = field.Language,
                            fieldId = field.FieldId,
                            value = field.Value,
                            created = field.Created,
                            updated = field.Updated
                        });

            this.dbQueryRunner.ExecuteNested(transaction, sql, rows);
        }

        /// <summary>
        /// Stores both Language and Version, which GetItemRecord later reads back and checks for a
        /// positive version.
        /// </summary>
        protected virtual void InsertVersionedFields(ID itemId, IEnumerable<FieldRow> fields, IDbTransaction transaction)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));
            Assert.ArgumentNotNull(fields, nameof(fields));
            Assert.ArgumentNotNull(transaction, nameof(transaction));

            const string sql = @"INSERT INTO [VersionedFields] (Id, ItemId, Language, Version, FieldId, Value, Created, Updated) 
                  VALUES (@id, @itemId, @language, @version, @fieldId, @value, @created, @updated)";

            var rows =
                fields.Select(
                    field =>
                    new
                        {
                            id = field.Id,
                            itemId,
                            language = field.Language,
                            version = field.Version,
                            fieldId = field.FieldId,
                            value = field.Value,
                            created = field.Created,
                            updated = field.Updated
                        });

            this.dbQueryRunner.ExecuteNested(transaction, sql, rows);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// ROW_NUMBER starts at 1 in Index order, so a page covers rows after rowStart up to
        /// rowEnd. For pageIndex 2 and pageSize 10, rowStart is 20 and rowEnd is 30, giving rows 21
        /// to 30.
        /// </summary>
        private List<BlobChunk> GetBlobChunks(ID blobId, int pageIndex, int pageSize)
        {
            var rowStart = pageIndex * pageSize;
            var rowEnd = rowStart + pageSize;

            return
                this.dbQueryRunner.Query<BlobChunk>(
                    @"SELECT [Id], [BlobId], [Index], [Data], [Created]
          FROM (
	          SELECT [Id], [BlobId], [Index], [Data], [Created], ROW_NUMBER() OVER (ORDER BY [Index]) AS RowNumber
	          FROM [Blobs]
	          WHERE [BlobId] = @blobId) blobs
          WHERE RowNumber > @rowStart AND RowNumber <= @rowEnd
          ORDER BY [Index]",
                    new { blobId = blobId, rowStart = rowStart, rowEnd = rowEnd });
        }
        #endregion
    }
}
