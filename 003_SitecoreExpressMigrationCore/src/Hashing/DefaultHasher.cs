/*
 * Computes a content fingerprint of an item record, so two records with equal identity data and
 * fields give the same hash. CalculateItemHash serializes the item row, then the field rows, into
 * one memory stream through a shared BinaryWriter, and ComputeMd5 hashes that stream. Fields are
 * sorted first, so the order they arrive in does not change the hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Hashing
{
  public class DefaultHasher : IHasher
  {
    /// <summary>
    /// The item part is written before the fields, and both write into the same stream, so changing
    /// either step's output or their order changes every hash produced.
    /// </summary>
    public virtual string CalculateItemHash([NotNull] ItemRecord itemRecord)
    {
      Assert.ArgumentNotNull(itemRecord, nameof(itemRecord));
      using (var stream = new MemoryStream())
      {
        var writer = new BinaryWriter(stream, Encoding.UTF8);
        ProcessItem(itemRecord.ItemDefinition, writer);
        ProcessFields(itemRecord.Fields, writer);

        return ComputeMd5(stream);
      }
    }

    [NotNull]
    protected string ComputeMd5([NotNull] Stream stream)
    {
      #pragma warning disable SCS001 // MD5 is used only as a content fingerprint here.
      using (var hasher = MD5.Create())
      {
        // The writer leaves the stream positioned at its end, so it must be rewound, or
        // ComputeHash would read nothing and hash an empty input.
        stream.Seek(0, SeekOrigin.Begin);

        // BitConverter gives uppercase pairs such as "9E-10-7D…", and removing the dashes leaves a
        // 32-character uppercase hex string.
        return BitConverter.ToString(hasher.ComputeHash(stream)).Replace("-", string.Empty);
      }

      #pragma warning restore SCS001
    }

    protected void ProcessField([NotNull] FieldRow field, [NotNull] BinaryWriter writer)
    {
      // A separator is written before every part, even when language or value is empty, so each
      // field contributes the same sequence of parts.
      writer.Write(Separator);
      writer.Write(field.FieldId.Guid.ToByteArray());

      writer.Write(Separator);
      writer.Write(field.FieldType.ToString());

      writer.Write(Separator);
      if (!string.IsNullOrEmpty(field.Language))
      {
        writer.Write(field.Language);
      }

      writer.Write(Separator);
      writer.Write(field.Version);

      writer.Write(Separator);
      if (!string.IsNullOrEmpty(field.Value))
      {
        writer.Write(field.Value);
      }
    }

    protected void ProcessFields(
      [NotNull] IEnumerable<FieldRow> fields,
      [NotNull] BinaryWriter writer)
    {
      // Copying into a list lets the rows be sorted without altering the caller's sequence.
      var fieldsList = fields.ToList();
      fieldsList.Sort(FieldComparer);

      foreach (var fieldRow in fieldsList)
      {
        ProcessField(fieldRow, writer);
      }
    }

    protected void ProcessItem([NotNull] ItemRow itemRow, [NotNull] BinaryWriter writer)
    {
      // Ids are written as raw 16-byte arrays, and the name is written only when it is non-empty,
      // with no separator.
      writer.Write(itemRow.ItemId.Guid.ToByteArray());

      if (!string.IsNullOrEmpty(itemRow.Name))
      {
        writer.Write(itemRow.Name);
      }

      writer.Write(itemRow.TemplateId.Guid.ToByteArray());
      writer.Write(itemRow.MasterId.Guid.ToByteArray());
      writer.Write(itemRow.ParentId.Guid.ToByteArray());
    }

    protected readonly FieldRowComparer FieldComparer = new FieldRowComparer();

    /// <summary>
    /// Five zero bytes placed between the field parts.
    /// </summary>
    protected readonly byte[] Separator = Enumerable.Repeat((byte)0, 5).ToArray();

    /// <summary>
    /// Orders field rows by FieldId, then FieldType, then Language, then Version, which gives
    /// ProcessFields a stable order.
    /// </summary>
    protected class FieldRowComparer : IComparer<FieldRow>
    {
      public int Compare([NotNull] FieldRow x, [NotNull] FieldRow y)
      {
        Assert.ArgumentNotNull(x, nameof(x));
        Assert.ArgumentNotNull(y, nameof(y));

        var compareResult = x.FieldId.CompareTo(y.FieldId);
        if (compareResult != 0)
        {
          return compareResult;
        }

        compareResult = x.FieldType.CompareTo(y.FieldType);
        if (compareResult != 0)
        {
          return compareResult;
        }

        // Languages compare ordinally without case, so "DA" sorts before "en" because "da" is less
        // than "en".
        compareResult = string.Compare(x.Language, y.Language, StringComparison.OrdinalIgnoreCase);
        if (compareResult != 0)
        {
          return compareResult;
        }

        return x.Version.CompareTo(y.Version);
      }
    }
  }
}
