/*
 * Unit tests for the core data types. They cover parsing version ranges and checking whether a
 * version is inside one, a round trip of the persistent version key, and turning configuration
 * text into an ID through the TypeDescriptor converter. The last test builds an item record from
 * field rows and updates it. Each test builds its inputs inline and shares no state with the
 * others.
 */
namespace Sitecore.ExpressMigration.Tests.Core
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Xunit;

  public class DataTests
  {
    /// <summary>
    /// The cases pin down what each bracket means. "[" includes the lower bound, and ")" excludes
    /// the upper bound, so "8.2 rev. 5" falls outside. "(" excludes the lower bound, and an empty
    /// lower side has no limit. A bare version matches only itself, so "8.1.3" and "8.1" differ.
    /// "8.2.0 rev. 5" must match an inclusive "8.2 rev. 5" bound.
    /// </summary>
    [Theory]
    [InlineData("[8.0 rev. 1,8.2 rev. 5)", "8.1.3 rev. 160519", true)]
    [InlineData("[8.0 rev. 1,8.2 rev. 5)", "8.2 rev. 5", false)]
    [InlineData("(8.0 rev. 1,]", "8.0 rev. 1", false)]
    [InlineData("(, 8.2 rev. 5]", "8.2.0 rev. 5", true)]
    [InlineData("8.1.3 rev. 160519", "8.1 rev. 160519", false)]
    public void VersionRangeTellsWhetherVersionIsInside(string range, string version, bool expected)
    {
      Assert.Equal(expected, VersionRange.Parse(range).IsInRange(SitecoreVersion.Parse(version)));
    }

    /// <summary>
    /// A missing closing bracket and a range with three comma-separated bounds must each raise
    /// FormatException.
    /// </summary>
    [Theory]
    [InlineData("[8.0 rev. 1")]
    [InlineData("[8.0 rev. 1,8.1 rev. 1,8.2 rev. 1]")]
    public void VersionRangeRejectsMalformedText(string range)
    {
      Assert.Throws<FormatException>(() => VersionRange.Parse(range));
    }

    [Theory]
    [InlineData("8.2 rev. 160729")]
    [InlineData("8.1.3 rev. 160519")]
    public void InstanceVersionPersistentKeyRoundTripsAndStaysReadableAsSitecoreVersion(string key)
    {
      var version = InstanceVersion.ParseByPersistentKey(key);

      Assert.Equal(key, version.GetPersistentKey());
      // The instance version must compare equal to a plain version parsed from the same text, so
      // the key can stand wherever a version is expected.
      Assert.Equal(SitecoreVersion.Parse(key), version);
    }

    [Fact]
    public void IDConverterTurnsConfigurationTextIntoID()
    {
      var guid = Guid.NewGuid();

      // Braced "B"-format GUID text goes through the converter registered for ID, which is how
      // configuration values arrive.
      var id = TypeDescriptor.GetConverter(typeof(ID)).ConvertFrom(guid.ToString("B"));

      Assert.Equal(new ID(guid), id);
    }

    [Fact]
    public void ItemRecordListsVersionsAndFieldsUpsertRows()
    {
      var fieldId = ID.NewId();
      // Four rows of one field: two versioned "en" rows (versions 1 and 2), an unversioned row
      // with language "EN", and an unversioned "da" row.
      var item = new ItemRecord(new ItemRow { ItemId = ID.NewId() }, new[]
      {
        new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Versioned, Language = "en", Version = 1, Value = "a" },
        new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Versioned, Language = "en", Version = 2, Value = "b" },
        new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Unversioned, Language = "EN", Value = "c" },
        new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Unversioned, Language = "da", Value = "d" }
      });

      // "EN" must match the existing "en" version 2 row, so that row is updated in place rather
      // than a new one added. No shared row exists yet, so the shared value is added.
      var updated = item.Fields.SetVersionedFieldValue(fieldId, "EN", 2, "B");
      var added = item.Fields.SetSharedFieldValue(fieldId, "s");

      Assert.Equal(new[] { "en:1", "en:2" }, item.GetVersions(false).Select(v => $"{v.Language}:{v.Version}"));
      // When unversioned rows are included, "da" appears as version 0, while "EN" folds into "en"
      // and adds no entry.
      Assert.Equal(new[] { "en:1", "en:2", "da:0" }, item.GetVersions(true).Select(v => $"{v.Language}:{v.Version}"));
      Assert.Same(updated, item.Fields.GetLatestVersionedField(fieldId, "en"));
      Assert.Equal("B", updated.Value);
      Assert.True(added.IsShared && !added.IsVersioned);
      Assert.Same(added, item.Fields.GetSharedField(fieldId));
      // Five rows in total: the four original rows plus the added shared one, which shows the
      // versioned update added nothing.
      Assert.Equal(5, item.Fields.GetAllById(fieldId).Count());
    }
  }
}
