/*
 * Repairs an item whose stored field rows disagree with the sharing that the source template
 * reports for that field. Process collects each distinct field ID and asks the template provider
 * for its expected row type. When any row differs, one of three normalizers rebuilds the rows in
 * the expected form. Each normalizer copies a value and its Created and Updated stamps from the
 * best surviving row, then calls RemoveAllFieldsExcept to delete every other row for that ID.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using Data.Items;
    using Diagnostics;
    using Extensions;

    public class FixCorruptedFieldSharing : IPipelineProcessor<MigrateSingleItemArgs>
    {
        /// <summary>
        /// True as soon as one row for the field has a type other than the expected one, so a field
        /// with a single stray row is still normalized.
        /// </summary>
        private static bool ItemContainsFieldsWithInvalidSharing(ID fieldID, FieldRowType sharing, ItemRecord item) =>
            item.Fields.GetAllById(fieldID).Any(f => f.FieldType != sharing);

        private static void NormalizeFieldsToShared(ID fieldId, ItemRecord item)
        {
            var allFields = item.Fields.GetAllById(fieldId).ToArray();

            // Takes a shared row if one exists, else the most recently updated unversioned row,
            // else the most recently updated versioned row in any language.
            var field = allFields.FirstOrDefault(f => f.IsShared) ??
                        TryFindLatestUnversioned(allFields) ??
                        TryFindLatestVersioned(allFields);

            FieldRow correctField = null;

            if (field != null)
            {
                Assert.IsNotNull(field.Value, "Field value cannot be null as otherwise item would not contain them.");
                correctField = item.Fields.SetSharedFieldValue(fieldId, field.Value);
                correctField.Created = field.Created;
                correctField.Updated = field.Updated;
            }

            // If no source row was found, the array holds only null, so every row for the field is
            // deleted.
            RemoveAllFieldsExcept(new[] { correctField }, fieldId, item);
        }

        private static void NormalizeFieldsToUnversioned(ID fieldId, ItemRecord item)
        {
            var allFields = item.Fields.GetAllById(fieldId).ToArray();

            // Languages are compared case-insensitively, so "en" and "EN" produce a single
            // unversioned row.
            var allLanguages = item.GetVersions(true)
                .Select(v => v.Language)
                .Distinct(StringComparer.OrdinalIgnoreCase);

            var normalizedFields = new HashSet<FieldRow>();

            foreach (var version in allLanguages)
            {
                // Prefers the language's own unversioned row, then the shared row, then that
                // language's latest versioned row. Example: expected unversioned, item has only a
                // shared row "A" and versions en#1, en#2 and da#1; "A" is copied to unversioned en
                // and da rows, and the shared row is then removed.
                var field = item.Fields.GetUnversionedField(fieldId, version) ??
                            item.Fields.GetSharedField(fieldId) ??
                            TryFindLatestVersioned(allFields, version);

                if (field != null)
                {
                    Assert.IsNotNull(field.Value, "Field value cannot be null as otherwise item would not contain them.");

                    var correctField = item.Fields.SetUnversionedFieldValue(fieldId, version, field.Value);
                    correctField.Created = field.Created;
                    correctField.Updated = field.Updated;
                    normalizedFields.Add(correctField);
                }
            }

            RemoveAllFieldsExcept(normalizedFields, fieldId, item);
        }

        private static void NormalizeFieldsToVersioned(ID fieldId, ItemRecord item)
        {
            var allVersions = item.GetVersions(false);

            var normalizedFields = new HashSet<FieldRow>();

            foreach (var version in allVersions)
            {
                // For each version, keeps its existing versioned row, otherwise copies the shared
                // value, otherwise the unversioned value of the version's language.
                var field = item.Fields.GetVersionedField(fieldId, version.Language, version.Version) ??
                            item.Fields.GetSharedField(fieldId) ??
                            item.Fields.GetUnversionedField(fieldId, version.Language);

                if (field != null)
                {
                    Assert.IsNotNull(field.Value, "Field value cannot be null as otherwise item would not contain them.");

                    var correctField = item.Fields.SetVersionedFieldValue(fieldId, version.Language, version.Version, field.Value);
                    correctField.Created = field.Created;
                    correctField.Updated = field.Updated;
                    normalizedFields.Add(correctField);
                }
            }

            RemoveAllFieldsExcept(normalizedFields, fieldId, item);
        }

        /// <summary>
        /// Any value outside the three known row types throws, rather than leaving the rows
        /// untouched.
        /// </summary>
        private static void NormalizeFieldValuesToRespectSharing(ID fieldId, FieldRowType validSharing, ItemRecord item)
        {
            switch (validSharing)
            {
                case FieldRowType.Shared:
                    NormalizeFieldsToShared(fieldId, item);
                    break;

                case FieldRowType.Unversioned:
                    NormalizeFieldsToUnversioned(fieldId, item);
                    break;

                case FieldRowType.Versioned:
                    NormalizeFieldsToVersioned(fieldId, item);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(validSharing), validSharing, null);
            }
        }

        private static void RemoveAllFieldsExcept(ICollection<FieldRow> fieldsToKeep, ID fieldId, ItemRecord item)
        {
            // Copied into a list first, because rows are removed from the same collection inside
            // the loop.
            var allFieldsToDelete = item.Fields.GetAllById(fieldId).ToList();

            foreach (var f in allFieldsToDelete)
            {
                if (!fieldsToKeep.Contains(f))
                {
                    item.Fields.Remove(f);
                }
            }
        }

        private static FieldRow TryFindLatestUnversioned(IEnumerable<FieldRow> allFields) =>
            allFields
                .Where(f => f.FieldType == FieldRowType.Unversioned)
                .MaxByOrDefault(f => f.Updated);

        /// <summary>
        /// With a null or empty filter, rows of every language are considered; otherwise the
        /// language must match ignoring case.
        /// </summary>
        private static FieldRow TryFindLatestVersioned(IEnumerable<FieldRow> allFields, string langFilter = null)
        {
            var filtered = allFields.Where(f => f.FieldType == FieldRowType.Versioned);

            if (!langFilter.IsNullOrEmpty())
            {
                filtered = filtered.Where(f => f.Language.EqualsOrdinalIgnoreCase(langFilter));
            }

            return filtered.MaxByOrDefault(f => f.Updated);
        }

        /// <summary>
        /// Skips arguments that are already processed.
        /// </summary>
        public virtual void Process(MigrateSingleItemArgs args)
        {
            Assert.ArgumentNotNull(args, nameof(args));

            if (args.IsProcessed)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

            // The IDs are materialized before the loop because the normalizers add and remove rows
            // in args.Item.Fields.
            var allFieldsToProcess = args.Item.Fields
                .Select(f => f.FieldId)
                .Distinct()
                .ToList();

            foreach (var fieldId in allFieldsToProcess)
            {
                var validSharing = args.SourceTemplateInfoProvider.GetFieldType(fieldId);

                // When the provider returns no type for a field, its rows are left as they are.
                if (validSharing != null && ItemContainsFieldsWithInvalidSharing(fieldId, validSharing.Value, args.Item))
                {
                    NormalizeFieldValuesToRespectSharing(fieldId, validSharing.Value, args.Item);
                }
            }
        }
    }
}
