/*
 * Wraps a copied list of one item's field rows and answers lookups by field ID, narrowed by row
 * kind, language and version. Each lookup scans the whole list and returns the first match, or
 * null. The Set*Value methods reuse those lookups: they either overwrite the value of the row
 * found or append a new row with a fresh ID and UTC timestamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// The field rows of one item. Languages are matched ignoring case.
  /// </summary>
  public class FieldCollection : IEnumerable<FieldRow>
  {
    private readonly List<FieldRow> fields;

    public FieldCollection(IEnumerable<FieldRow> fields)
    {
      // ToList copies the rows, so adding or removing here does not change the caller's sequence.
      this.fields = fields.ToList();
    }

    public void Add(FieldRow field)
    {
      this.fields.Add(field);
    }

    public bool Remove(FieldRow field)
    {
      return this.fields.Remove(field);
    }

    /// <summary>
    /// The first row of the field, whatever its kind, or null.
    /// </summary>
    public FieldRow GetById(ID fieldId)
    {
      return this.GetAllById(fieldId).FirstOrDefault();
    }

    public IEnumerable<FieldRow> GetAllById(ID fieldId)
    {
      // Lazy: the filter runs only when the result is enumerated, so it also sees rows added after
      // this call.
      return this.fields.Where(f => f.FieldId == fieldId);
    }

    public FieldRow GetSharedField(ID fieldId)
    {
      return this.GetAllById(fieldId).FirstOrDefault(f => f.IsShared);
    }

    public FieldRow GetUnversionedField(ID fieldId, string language)
    {
      return this.GetAllById(fieldId).FirstOrDefault(f => f.IsUnversioned && f.Language.EqualsOrdinalIgnoreCase(language));
    }

    public FieldRow GetVersionedField(ID fieldId, string language, int version)
    {
      return this.GetAllById(fieldId).FirstOrDefault(f => f.IsVersioned && f.Version == version && f.Language.EqualsOrdinalIgnoreCase(language));
    }

    /// <summary>
    /// The versioned row with the highest version in the language, or null.
    /// </summary>
    public FieldRow GetLatestVersionedField(ID fieldId, string language)
    {
      // Example: versioned rows in "en" with versions 1, 3 and 2 give the row with version 3; a
      // row in "EN" counts as well, because the language match ignores case.
      return this.GetAllById(fieldId)
        .Where(f => f.IsVersioned && f.Language.EqualsOrdinalIgnoreCase(language))
        .MaxByOrDefault(f => f.Version);
    }

    public FieldRow SetSharedFieldValue(ID fieldId, string value)
    {
      // Shared rows are created with no language and version 0.
      return this.SetValue(this.GetSharedField(fieldId), fieldId, FieldRowType.Shared, null, 0, value);
    }

    public FieldRow SetUnversionedFieldValue(ID fieldId, string language, string value)
    {
      return this.SetValue(this.GetUnversionedField(fieldId, language), fieldId, FieldRowType.Unversioned, language, 0, value);
    }

    public FieldRow SetVersionedFieldValue(ID fieldId, string language, int version, string value)
    {
      return this.SetValue(this.GetVersionedField(fieldId, language, version), fieldId, FieldRowType.Versioned, language, version, value);
    }

    public IEnumerator<FieldRow> GetEnumerator()
    {
      return this.fields.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Sets the value of the existing row, or adds a new row with the value.
    /// </summary>
    private FieldRow SetValue(FieldRow field, ID fieldId, FieldRowType fieldType, string language, int version, string value)
    {
      if (field == null)
      {
        // A single timestamp is used for both Created and Updated, so a new row starts with the
        // two equal.
        var now = DateTime.UtcNow;
        field = new FieldRow
        {
          Id = ID.NewId(),
          FieldId = fieldId,
          FieldType = fieldType,
          Language = language,
          Version = version,
          Created = now,
          Updated = now
        };

        this.fields.Add(field);
      }

      // An existing row gets only its Value replaced; its Updated time stays as it was.
      field.Value = value;
      return field;
    }
  }
}
