/*
 * Classifies template fields as shared, unversioned or versioned from database queries and answers
 * lookups by field ID. The classification is built once, on the first GetFieldType call, and
 * cached in a dictionary keyed by GUID.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.ItemInfo {
    public class DatabaseTemplateInfoProvider : ITemplateInfoProvider {

        public static readonly ID TemplateFieldIsSharedField = new ID("{BE351A73-FCB0-4213-93FA-C302D8AB4F51}");
        public static readonly ID TemplateFieldIsUnversionedField = new ID("{39847666-389D-409B-95BD-F2016F11EED5}");
        public static readonly ID TemplateFieldItemTemplateId = new ID("{455A3E98-A627-4B40-8035-E683A0331AC7}");
        /// <summary>
        /// Flag value searched for when querying for fields whose shared or unversioned checkbox is
        /// set.
        /// </summary>
        public const string IsSetFieldValue = "1";

        public IReadonlyItemDataProvider ItemDataProvider { get; }

        private readonly Lazy<IReadOnlyDictionary<Guid, FieldRowType>> fieldTypesLazy;

        public DatabaseTemplateInfoProvider(IReadonlyItemDataProvider itemDataProvider) {
            Assert.ArgumentNotNull(itemDataProvider, nameof(itemDataProvider));
            ItemDataProvider = itemDataProvider;
            // The Lazy uses its default thread-safe mode, so concurrent first calls build the
            // dictionary only once.
            fieldTypesLazy = new Lazy<IReadOnlyDictionary<Guid, FieldRowType>>(GetFieldTypeInfo);
        }

        public FieldRowType? GetFieldType(ID fieldId) {
            Assert.ArgumentNotNull(fieldId, nameof(fieldId));
            var indexedValues = fieldTypesLazy.Value;
            if (indexedValues.TryGetValue(fieldId.Guid, out var fieldType)) {
                return fieldType;
            }
            // IDs that none of the three queries returned give null, not a default type.
            return null;
        }

        /// <summary>
        /// Precedence is shared, then unversioned, then versioned, because each later pass skips
        /// IDs already present. A field flagged both shared and unversioned therefore maps to
        /// Shared. A field flagged only unversioned maps to Unversioned. Any remaining item of the
        /// field template maps to Versioned.
        /// </summary>
        private IReadOnlyDictionary<Guid, FieldRowType> GetFieldTypeInfo() {
            var result = new Dictionary<Guid, FieldRowType>();
            var sharedFieldIds = ItemDataProvider.GetItemIdsBySharedFieldValue(TemplateFieldIsSharedField, IsSetFieldValue);
            foreach (var sharedFieldId in sharedFieldIds) {
                result.Add(sharedFieldId.Guid, FieldRowType.Shared);
            }
            var unversionedFieldIds = ItemDataProvider.GetItemIdsBySharedFieldValue(TemplateFieldIsUnversionedField, IsSetFieldValue);
            foreach (var unversionedFieldId in unversionedFieldIds) {
                if (result.ContainsKey(unversionedFieldId.Guid)) {
                    continue;
                }
                result.Add(unversionedFieldId.Guid, FieldRowType.Unversioned);
            }
            var fieldIds = ItemDataProvider.GetItemIdsByTemplateId(TemplateFieldItemTemplateId);
            foreach (var fieldId in fieldIds) {
                if (result.ContainsKey(fieldId.Guid)) {
                    continue;
                }
                result.Add(fieldId.Guid, FieldRowType.Versioned);
            }
            return result;
        }
    }
}
