/*
 * Rewrites an item's field rows so that each field's storage kind (shared, unversioned, versioned)
 * matches what the target template info provider reports for that field id. Process takes
 * snapshots of the shared rows and of the distinct unversioned and versioned field ids before any
 * change is made. The three Transform methods then add rows of the new kind, built by AddField and
 * its typed wrappers, and remove the old rows. A field the provider knows nothing about (null
 * type), or whose kind already matches, is kept as it is.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  using System.Collections.Generic;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Extensions;

  public class FixFieldRowType : IPipelineProcessor<MigrateSingleItemArgs>
  {
    /// <summary>
    /// The copy gets a fresh row id and keeps the value, field id and timestamps. Its type,
    /// language and version are left for the caller to set.
    /// </summary>
    private static FieldRow AddField(FieldCollection fields, FieldRow baseField)
    {
      var newField = new FieldRow
                     {
                       Id = ID.NewId(),
                       Value = baseField.Value,
                       FieldId = baseField.FieldId,
                       Created = baseField.Created,
                       Updated = baseField.Updated
                     };

      fields.Add(newField);
      return newField;
    }

    private static void AddSharedField(FieldCollection fields, FieldRow baseField)
    {
      var field = AddField(fields, baseField);
      field.FieldType = FieldRowType.Shared;
    }

    private static void AddUnversionedField(FieldCollection fields, FieldRow baseField, string language)
    {
      var field = AddField(fields, baseField);
      field.FieldType = FieldRowType.Unversioned;
      field.Language = language;
    }

    private static void AddVersionedField(FieldCollection fields, FieldRow baseField, ItemVersion itemVersion)
    {
      var field = AddField(fields, baseField);
      field.FieldType = FieldRowType.Versioned;
      field.Language = itemVersion.Language;
      field.Version = itemVersion.Version;
    }

    public virtual void Process(MigrateSingleItemArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));

      if (args.IsProcessed)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

      var fields = args.Item.Fields;
      var versions = args.Item.GetVersions(true);
      // ToList fixes these sets up front, so the loops below can add and remove rows without
      // enumerating the collection they change. Shared rows are handled one by one, while the
      // other kinds are grouped by field id because a single field has several language or version
      // rows.
      var sharedFields = fields.Where(f => f.IsShared).ToList();
      var unversionedFields = fields.Where(f => f.IsUnversioned).Select(f => f.FieldId).Distinct().ToList();
      var versionedFields = fields.Where(f => f.IsVersioned).Select(f => f.FieldId).Distinct().ToList();
      foreach (var field in sharedFields)
      {
        this.TransformSharedField(field, fields, versions, args.TargetTemplateInfoProvider);
      }

      foreach (var fieldId in unversionedFields)
      {
        this.TransformUnversionedField(fieldId, fields, versions, args.TargetTemplateInfoProvider);
      }

      foreach (var fieldId in versionedFields)
      {
        this.TransformVersionedField(fieldId, fields, args.TargetTemplateInfoProvider);
      }
    }

    /// <summary>
    /// One shared row is spread over the item's versions. Example: versions en#1, en#2 and de#1
    /// give two unversioned rows (en, de) or three versioned rows, each carrying the shared value.
    /// </summary>
    private void TransformSharedField(FieldRow sharedField, FieldCollection fields, IReadOnlyCollection<ItemVersion> itemVersions, Sitecore.ExpressMigration.Core.ItemInfo.ITemplateInfoProvider templateInfoProvider)
    {
      var fieldType = templateInfoProvider.GetFieldType(sharedField.FieldId);
      if (fieldType == null || fieldType == FieldRowType.Shared)
      {
        return;
      }

      switch (fieldType)
      {
        case FieldRowType.Unversioned:
          var languages = itemVersions.Select(v => v.Language).Distinct(System.StringComparer.OrdinalIgnoreCase);
          foreach (var language in languages)
          {
            AddUnversionedField(fields, sharedField, language);
          }

          break;

        case FieldRowType.Versioned:
          // Versions numbered zero or below get no row.
          var versions = itemVersions.Where(v => v.Version > 0);
          foreach (var itemVersion in versions)
          {
            AddVersionedField(fields, sharedField, itemVersion);
          }

          break;
      }

      // The shared row is removed only after its copies exist, and only when the kind actually
      // changes.
      fields.Remove(sharedField);
    }

    /// <summary>
    /// For Shared, the value of the first row found for this id is kept. For Versioned, each
    /// language's value is copied into every positive version of that language. A language with no
    /// such version gets no row.
    /// </summary>
    private void TransformUnversionedField(
      ID fieldId,
      FieldCollection fields,
      IReadOnlyCollection<ItemVersion> itemVersions,
      Sitecore.ExpressMigration.Core.ItemInfo.ITemplateInfoProvider templateInfoProvider)
    {
      var allFieldsWithId = fields.GetAllById(fieldId).ToList();
      // Indexing [0] relies on the id coming from the snapshot taken in Process, so at least one
      // row exists.
      var baseField = allFieldsWithId[0];
      var fieldType = templateInfoProvider.GetFieldType(fieldId);
      if (fieldType == null || fieldType == FieldRowType.Unversioned)
      {
        return;
      }

      switch (fieldType)
      {
        case FieldRowType.Shared:
          AddSharedField(fields, baseField);
          break;

        case FieldRowType.Versioned:
          foreach (var field in allFieldsWithId)
          {
            var versions = itemVersions.Where(v => v.Language.EqualsOrdinalIgnoreCase(field.Language) && v.Version > 0);
            foreach (var itemVersion in versions)
            {
              AddVersionedField(fields, field, itemVersion);
            }
          }

          break;
      }

      foreach (var field in allFieldsWithId)
      {
        fields.Remove(field);
      }
    }

    /// <summary>
    /// For Shared, the value comes from the latest version in the language of the first row found,
    /// falling back to that row itself. For Unversioned, each distinct language keeps the value of
    /// its latest version. Example: en#1 "a" and en#2 "b" become one en row holding "b".
    /// </summary>
    private void TransformVersionedField(
      ID fieldId,
      FieldCollection fields,
      Sitecore.ExpressMigration.Core.ItemInfo.ITemplateInfoProvider templateInfoProvider)
    {
      var allFieldsWithId = fields.GetAllById(fieldId).ToList();
      var baseField = allFieldsWithId[0];
      var fieldType = templateInfoProvider.GetFieldType(fieldId);
      if (fieldType == null || fieldType == FieldRowType.Versioned)
      {
        return;
      }

      switch (fieldType)
      {
        case FieldRowType.Shared:
          Assert.IsNotNull(baseField.Language, "A versioned field must have language.");
          var fieldInLatestVersion = fields.GetLatestVersionedField(fieldId, baseField.Language) ?? baseField;
          AddSharedField(fields, fieldInLatestVersion);
          break;

        case FieldRowType.Unversioned:
          var languages = allFieldsWithId.Select(f => f.Language).Distinct();
          foreach (var language in languages)
          {
            var latestVersionedField = fields.GetLatestVersionedField(fieldId, language);
            Assert.IsNotNull(
              latestVersionedField,
              "There must be at least one versioned field.");
            AddUnversionedField(fields, latestVersionedField, language);
          }

          break;
      }

      // Removal happens after the new rows are added, because GetLatestVersionedField above reads
      // these rows.
      foreach (var field in allFieldsWithId)
      {
        fields.Remove(field);
      }
    }
  }
}
