/*
 * Computes a content hash for an item record, so that two records can be compared through a short
 * string. GetHash writes the item's name and IDs and then its fields into an in-memory binary
 * stream, and passes that stream to the injected hash engine. Fields listed as ignored are left
 * out, and the rest are sorted first, so the input order of the fields does not change the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Hashing
{
    public class ItemHashCalculator : IItemHashCalculator
    {
        private readonly IHashEngine hashEngine;

        /// <summary>
        /// Field IDs whose rows are dropped before hashing; a change to one of these fields never
        /// changes the hash.
        /// </summary>
        private readonly HashSet<ID> ignoredFields;

        protected readonly FieldRowComparer FieldComparer = new FieldRowComparer();

        /// <summary>
        /// Five zero bytes written before each part of a field, so that neighbouring values are
        /// kept apart in the byte stream.
        /// </summary>
        protected readonly byte[] Separator = Enumerable.Repeat((byte)0x0, 5).ToArray();

        public ItemHashCalculator(IHashEngine hashEngine, List<ID> ignoredFields)
        {
            Assert.ArgumentNotNull(hashEngine, nameof(hashEngine));
            Assert.ArgumentNotNull(ignoredFields, nameof(ignoredFields));

            this.hashEngine = hashEngine;
            // The list is copied into a set, so each lookup in ProcessFields costs constant time
            // and duplicate IDs in the list do no harm.
            this.ignoredFields = new HashSet<ID>(ignoredFields);
        }

        public virtual string GetHash(ItemRecord itemRecord)
        {
            Assert.ArgumentNotNull(itemRecord, nameof(itemRecord));

            // The item is written before the fields, and this order is part of the hash: swapping
            // the two calls gives different hashes for the same data.
            using (var stream = new MemoryStream())
            {
                var binaryWriter = new BinaryWriter(stream, System.Text.Encoding.UTF8);

                ProcessItem(itemRecord.ItemDefinition, binaryWriter);
                ProcessFields(itemRecord.Fields, binaryWriter);

                // The stream has to be rewound before hashing. Otherwise the engine would read
                // from the end of the stream and see no bytes.
                stream.Seek(0, SeekOrigin.Begin);

                return hashEngine.ComputeHash(stream);
            }
        }

        protected void ProcessField(FieldRow field, BinaryWriter writer)
        {
            writer.Write(Separator);
            writer.Write(field.FieldId.Guid.ToByteArray());

            writer.Write(Separator);
            // BinaryWriter writes each string with a length prefix, so the values "ab"+"c" and
            // "a"+"bc" give different bytes.
            writer.Write(field.FieldType.ToString());

            writer.Write(Separator);
            // A null Language and an empty Language both write nothing here, so they hash the
            // same.
            if (!string.IsNullOrEmpty(field.Language))
            {
                writer.Write(field.Language);
            }

            writer.Write(Separator);
            writer.Write(field.Version);

            writer.Write(Separator);
            // As with Language, a null Value and an empty Value are not told apart.
            if (!string.IsNullOrEmpty(field.Value))
            {
                writer.Write(field.Value);
            }
        }

        protected void ProcessFields(IEnumerable<FieldRow> fields, BinaryWriter writer)
        {
            var fieldRows = fields.Where(f => !ignoredFields.Contains(f.FieldId)).ToList();

            // Sorting puts fields in a fixed order, so the same set of fields given in another
            // order gives the same hash.
            fieldRows.Sort(FieldComparer);

            foreach (var field in fieldRows)
            {
                ProcessField(field, writer);
            }
        }

        protected void ProcessItem(ItemRow itemRow, BinaryWriter writer)
        {
            // A null or empty name adds no bytes, and the two template and master GUIDs of 16
            // bytes each follow right after.
            if (!string.IsNullOrEmpty(itemRow.Name))
            {
                writer.Write(itemRow.Name);
            }

            writer.Write(itemRow.TemplateId.Guid.ToByteArray());
            writer.Write(itemRow.MasterId.Guid.ToByteArray());
        }

        /// <summary>
        /// Orders rows by field ID, then field type, then language (ordinal, ignoring case), then
        /// version. The field value is not part of the order.
        /// </summary>
        protected class FieldRowComparer : IComparer<FieldRow>
        {
            public int Compare(FieldRow x, FieldRow y)
            {
                Assert.ArgumentNotNull(x, nameof(x));
                Assert.ArgumentNotNull(y, nameof(y));

                var result = x.FieldId.CompareTo(y.FieldId);

                if (result != 0)
                {
                    return result;
                }

                result = x.FieldType.CompareTo(y.FieldType);

                if (result != 0)
                {
                    return result;
                }

                result = string.Compare(x.Language, y.Language, StringComparison.OrdinalIgnoreCase);

                if (result != 0)
                {
                    return result;
                }

                return x.Version.CompareTo(y.Version);
            }
        }
    }
}
