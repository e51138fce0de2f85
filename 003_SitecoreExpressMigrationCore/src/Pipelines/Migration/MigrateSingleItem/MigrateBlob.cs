namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using System.Collections.Generic;
    using System.Threading;
    using Configuration;
    using Data;
    using Data.Items;
    using Database;
    using Diagnostics;
    using Extensions;
    using Helpers;

    public class MigrateBlob : IPipelineProcessor<MigrateSingleItemArgs>
    {
        /// <summary>
        /// Measured in chunks: a blob with more chunks than this counts as big and waits on the
        /// semaphore. The default of 1 makes every blob with two or more chunks big.
        /// </summary>
        public int MaxSmallBlobSize { get; set; }

        private List<ID> KnownBlobFieldIds { get; }

        private readonly ILogger logger;

        /// <summary>
        /// A semaphore that controls access to big blobs migration operation
        /// </summary>
        private readonly SemaphoreSlim semaphore;

        public MigrateBlob(int bigBlobMaxConcurrencyLevel)
            : this(bigBlobMaxConcurrencyLevel, ServiceLocator.Logger)
        {
        }

        public MigrateBlob(int bigBlobMaxConcurrencyLevel, ILogger logger)
        {
            Assert.ArgumentNotNull(logger, nameof(logger));
            Assert.ArgumentCondition(
                bigBlobMaxConcurrencyLevel > 0,
                nameof(bigBlobMaxConcurrencyLevel),
                $"{nameof(bigBlobMaxConcurrencyLevel)} should be greater than 0");

            // Bounds how many big blobs migrate at once across all items using this instance;
            // small blobs never wait.
            this.semaphore = new SemaphoreSlim(bigBlobMaxConcurrencyLevel, bigBlobMaxConcurrencyLevel);
            this.MaxSmallBlobSize = 1;
            this.KnownBlobFieldIds = new List<ID>();
            this.logger = logger;
        }

        public void AddFieldId(string fieldId)
        {
            Assert.ArgumentNotNullOrEmpty(fieldId, nameof(fieldId));

            var id = new ID(fieldId);
            // Duplicate field IDs are ignored so a blob field is not migrated twice per item.
            if (!KnownBlobFieldIds.Contains(id))
            {
                KnownBlobFieldIds.Add(new ID(fieldId));   
            }
        }

        public virtual void Process(MigrateSingleItemArgs args)
        {
            // Needs the item already written by an earlier step; blobs are copied only for
            // processed items.
            if (!args.IsProcessed)
            {
                return;
            }

            if (args.Item == null)
            {
                return;
            }

            // Cleared while blobs copy, so an exception leaves the item marked unprocessed; set
            // again only after every blob field succeeds.
            args.IsProcessed = false;

            foreach (var blobFieldId in KnownBlobFieldIds)
            {
                this.MigrateField(args.Item, blobFieldId, args.SourceItemDataProvider, args.TargetContentProvider);
            }

            args.IsProcessed = true;
        }

        private void MigrateBlobChunks(ID blobId, IReadonlyItemDataProvider sourceItemDataProvider, IItemDataProvider targetContentProvider)
        {
            var chunksCount = sourceItemDataProvider.GetBlobChunkCount(blobId);
            var migrateBigBlob = false;
            try
            {
                if (chunksCount > this.MaxSmallBlobSize)
                {
                    // Wait happens before the flag is set, so Release in finally runs only for a
                    // slot actually taken.
                    this.semaphore.Wait();
                    migrateBigBlob = true;
                }

                var chunks = sourceItemDataProvider.GetBlobChunksLazy(blobId);
                targetContentProvider.CreateBlob(blobId, chunks);
            }
            finally
            {
                if (migrateBigBlob)
                {
                    this.semaphore.Release();
                }
            }
        }

        private void MigrateField(
            ItemRecord item,
            ID fieldId,
            IReadonlyItemDataProvider sourceItemDataProvider,
            IItemDataProvider targetContentProvider)
        {
            var migratedBlobIds = new HashSet<ID>();

            var blobFields = item.Fields.GetAllById(fieldId);
            
            foreach (var f in blobFields)
            {
                // Empty values mean no blob is attached and are skipped silently.
                if (f.Value.IsNullOrEmpty())
                {
                    continue;
                }

                ID blobId;

                if (!ID.TryParse(f.Value, out blobId))
                {
                    // We do not throw exceptions to be consistent with other toolings
                    this.logger.Warn(
                        $"Blob field contains incorrect value. It should be ID. ItemId:{item.ItemDefinition.ItemId}; FieldId:{f.FieldId}; Value:{f.Value}");
                    continue;
                }

                // We can have blob-id occuring multiple times within one item(e.g self-references).
                // We guard such situation only for one item reference, because it's unlikely
                // the same blob id will occur in many items.
                //
                // This situation can happen, but won't have any negative effects.
                // The only problem is that we will get into log some warnings 
                // about blobs that have no chunks.
                // The smallest problem is that EMHT will be a bit out of sync with migrated item tree
                // as we ignore blobs without chunks.
                if (!migratedBlobIds.Add(blobId))
                {
                    continue;
                }

                this.MigrateBlobChunks(blobId, sourceItemDataProvider, targetContentProvider);
            }
        }
    }
}
