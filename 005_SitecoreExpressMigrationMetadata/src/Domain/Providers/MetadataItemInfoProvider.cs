/*
 * Answers item questions for one database (rows, hashes, parent links) from stored metadata rather
 * than a live database. The metadata is a dictionary keyed by item Guid, read through the injected
 * serializer from a file named after the database inside the metadata folder. It is loaded on the
 * first access to Metadata, and every later lookup shares that one copy. Lookups by id go through
 * GetItem, which rejects unknown ids, while the name lookup and the parent mapping scan every
 * entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;
using Sitecore.ExpressMigration.Metadata.Models;

namespace Sitecore.ExpressMigration.Metadata.Domain.Providers
{
    public class MetadataItemInfoProvider : ItemInfoProviderBase
    {
        private readonly Lazy<Dictionary<Guid, ItemMetadata>> metadataLazy;
        private readonly string metadataPath;
        private readonly IMetadataSerializer serializer;

        protected Dictionary<Guid, ItemMetadata> Metadata => metadataLazy.Value;

        public MetadataItemInfoProvider(string metadataPath, string databaseName, IMetadataSerializer serializer) : base(databaseName)
        {
            Assert.ArgumentNotNullOrEmpty(metadataPath, nameof(metadataPath));
            Assert.ArgumentNotNullOrEmpty(databaseName, nameof(databaseName));
            Assert.ArgumentNotNull(serializer, nameof(serializer));

            this.metadataPath = metadataPath;
            this.serializer = serializer;

            // Loading is deferred until the first query, and the thread-safe flag makes concurrent
            // first callers share a single read of the file.
            metadataLazy = new Lazy<Dictionary<Guid, ItemMetadata>>(LoadMetadata, true);
        }

        public override List<ItemRow> GetChildItemRowsByName(ID parentId, string name)
        {
            // A linear scan over all items that compares the parent Guid and the exact,
            // case-sensitive name. It returns every match, so duplicate names under one parent all
            // come back, and it returns an empty list when nothing matches.
            return Metadata
                .Where(pair => pair.Value.ParentId == parentId.Guid && pair.Value.Name == name)
                .Select(pair => BuildItemRow(new ID(pair.Key), pair.Value))
                .ToList();
        }

        public override string GetItemHash(ID itemId)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));

            var item = GetItem(itemId.Guid);

            return item.Hash;
        }

        public override string GetItemHash(ItemRow itemRow)
        {
            Assert.ArgumentNotNull(itemRow, nameof(itemRow));

            // The row is not consulted beyond its id, so the hash always comes from the stored
            // metadata.
            return GetItemHash(itemRow.ItemId);
        }

        public override ItemRow GetItemRow(ID itemId)
        {
            Assert.ArgumentNotNull(itemId, nameof(itemId));

            var item = GetItem(itemId.Guid);

            return BuildItemRow(itemId, item);
        }

        protected override IReadOnlyCollection<ItemParentMapping> GetItemParentMapping()
        {
            // One mapping per stored item, with ParentId taken as stored, so the base class sees
            // the whole tree at once.
            return Metadata
                .Select(pair => new ItemParentMapping {Id = pair.Key, ParentId = pair.Value.ParentId})
                .ToList();
        }

        private ItemRow BuildItemRow(ID itemId, ItemMetadata itemMetadata)
        {
            return new ItemRow
            {
                ItemId = itemId,
                Name = itemMetadata.Name,
                ParentId = new ID(itemMetadata.ParentId),
                TemplateId = new ID(itemMetadata.TemplateId)
            };
        }

        private ItemMetadata GetItem(Guid itemId)
        {
            var item = Metadata.GetValueOrNull(itemId);

            // An id absent from the dictionary fails here with the ItemWithIdNotFound message
            // instead of producing a null row or hash.
            Assert.IsNotNull(item, Messages.ItemWithIdNotFound.FormatWith(itemId));

            return item;
        }

        private Dictionary<Guid, ItemMetadata> LoadMetadata()
        {
            // For example, metadata folder "c:\meta" and database "master" give "c:\meta\master";
            // any extension is left to the serializer.
            var filePath = Path.Combine(metadataPath, DatabaseName);
            return serializer.ReadFromFile<Dictionary<Guid, ItemMetadata>>(filePath);
        }
    }
}
