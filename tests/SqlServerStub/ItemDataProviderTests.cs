/*
 * Exercises the item data provider built by StandInDatabase for the master database. Rewriting an
 * item replaces its row and all earlier fields, and writing a blob again replaces its chunks,
 * which read back in index order. Rewriting workflow history replaces the earlier events. xUnit
 * builds a new class instance per test, so each test gets its own database folder, removed in
 * Dispose. The helper methods stamp every row with the fixed Created time, so the dates read back
 * can be compared exactly.
 */
namespace Sitecore.ExpressMigration.Tests.SqlServerStub
{
  using System;
  using System.IO;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Blobs;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Xunit;

  /// <summary>
  /// The project's SqlServerItemDataProvider against the SQL Server stand-in.
  /// </summary>
  public class ItemDataProviderTests : IDisposable
  {
    /// <summary>
    /// A fixed time, so dates read back can be compared with Assert.Equal.
    /// </summary>
    private static readonly DateTime Created = new DateTime(2020, 1, 2, 3, 4, 5);

    private readonly StandInDatabase database = new StandInDatabase();

    public void Dispose()
    {
      this.database.Dispose();
    }

    [Fact]
    public void RewriteItem_ReplacesTheItemAndItsFields()
    {
      var master = this.database.Providers.CreateItemDataProvider(StandInDatabase.Master);
      var parentId = ID.NewId();
      var templateId = ID.NewId();
      var titleId = ID.NewId();
      var textId = ID.NewId();
      // MasterId is ID.Empty, and row 205 expects it back unchanged.
      var item = new ItemRow { ItemId = ID.NewId(), Name = "Home", TemplateId = templateId, MasterId = ID.Empty, ParentId = parentId, Created = Created, Updated = Created };

      // The first write has two fields under the name "Home"; the second write must replace both.
      master.RewriteItem(new ItemRecord(item, new[] { Shared(titleId, "first"), Versioned(textId, "en", 1, "old") }));
      // The same row object, and so the same ItemId, is renamed, so the next call rewrites the
      // existing item.
      item.Name = "Start";
      // Four fields: the shared title again, an unversioned "da" field and two "en" versions of
      // the text field.
      master.RewriteItem(
        new ItemRecord(
          item,
          new[]
          {
            Shared(titleId, "title"),
            new FieldRow { Id = ID.NewId(), FieldId = textId, FieldType = FieldRowType.Unversioned, Language = "da", Value = "tekst", Created = Created, Updated = Created },
            Versioned(textId, "en", 1, "one"),
            Versioned(textId, "en", 2, "two")
          }));

      // The database file is named after the master connection string's catalog, Sitecore_master.
      Assert.True(File.Exists(Path.Combine(this.database.Folder, "Sitecore_master.db")));
      Assert.True(master.ItemExists(item.ItemId));
      var row = master.GetItemRow(item.ItemId);
      Assert.Equal("Start", row.Name);
      Assert.Equal(templateId, row.TemplateId);
      Assert.Equal(parentId, row.ParentId);
      Assert.Equal(ID.Empty, row.MasterId);
      Assert.Equal(Created, row.Created);

      var record = master.GetItemRecord(item.ItemId);
      var fields = record.Fields.ToList();
      // 4 fields, not 2 + 4 = 6, shows the first write's fields were removed.
      Assert.Equal(4, fields.Count);
      Assert.Equal("title", record.Fields.GetSharedField(titleId).Value);
      Assert.Equal("tekst", record.Fields.GetUnversionedField(textId, "da").Value);
      Assert.Equal("two", record.Fields.GetVersionedField(textId, "en", 2).Value);
      // The versions come from the two versioned fields. They are sorted, so the read order does
      // not matter.
      Assert.Equal(new[] { 1, 2 }, record.GetVersions(false).Select(v => v.Version).OrderBy(v => v));

      // Searching "START" finds the item named "Start", so the name lookup must be
      // case-insensitive.
      Assert.Single(master.GetChildItemRowsByName(parentId, "START"));
      Assert.Equal(new[] { item.ItemId }, master.GetItemIdsBySharedFieldValue(titleId, "title"));
      Assert.Equal(new[] { item.ItemId }, master.GetItemIdsByTemplateId(templateId));
      // One item written gives exactly one mapping, whose parent is parentId.
      Assert.Equal(parentId.Guid, master.GetItemParentMapping().Single().ParentId);

      master.DeleteItem(item.ItemId);
      Assert.False(master.ItemExists(item.ItemId));
      // After the delete, a lookup by the deleted id returns no rows at all.
      Assert.Empty(master.GetItemRows(new[] { item.ItemId }));
    }

    [Fact]
    public void CreateBlob_ReplacesTheChunksAndReadsThemInOrder()
    {
      var master = this.database.Providers.CreateItemDataProvider(StandInDatabase.Master);
      var blobId = ID.NewId();

      master.CreateBlob(blobId, Chunks(blobId, 3));
      // A second write of 23 chunks for the same blob must replace the first 3; the count of 23
      // below shows they were not added together.
      master.CreateBlob(blobId, Chunks(blobId, 23));

      Assert.Equal(23, master.GetBlobChunkCount(blobId));
      var chunks = master.GetBlobChunksLazy(blobId).ToList();
      // The chunks were passed in reverse, so a read giving 0..22 shows the provider orders them
      // by Index.
      Assert.Equal(Enumerable.Range(0, 23), chunks.Select(c => c.Index));
      // Each chunk's data is its index and 7, so a chunk stored under the wrong blob or index
      // fails here.
      Assert.All(chunks, c => Assert.Equal(new[] { (byte)c.Index, (byte)7 }, c.Data));
      Assert.All(chunks, c => Assert.Equal(blobId.Guid, c.BlobId));
      // A blob that was never written has 0 chunks.
      Assert.Equal(0, master.GetBlobChunkCount(ID.NewId()));
    }

    [Fact]
    public void RewriteItemWorkflowHistory_KeepsTheEventsInOrder()
    {
      var master = this.database.Providers.CreateItemDataProvider(StandInDatabase.Master);
      var itemId = ID.NewId();
      master.RewriteItemWorkflowHistory(itemId, new[] { Event("", "draft", Created) });

      // The second write repeats the first event and adds two more; three events read back shows
      // replacement, not appending.
      master.RewriteItemWorkflowHistory(
        itemId,
        new[] { Event("", "draft", Created), Event("draft", "review", Created.AddDays(1)), Event("review", "done", Created.AddDays(2)) });

      var history = master.GetItemWorkflowHistory(itemId).ToList();
      Assert.Equal(new[] { "draft", "review", "done" }, history.Select(e => e.NewState));
      Assert.Equal("review", history[2].OldState);
      Assert.Equal(Created.AddDays(2), history[2].Date);
      Assert.Equal("en", history[0].Language);
      Assert.Equal(1, history[0].Version);
      Assert.Equal("admin", history[0].User);
    }

    private static FieldRow Shared(ID fieldId, string value)
    {
      return new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Shared, Value = value, Created = Created, Updated = Created };
    }

    private static FieldRow Versioned(ID fieldId, string language, int version, string value)
    {
      return new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = FieldRowType.Versioned, Language = language, Version = version, Value = value, Created = Created, Updated = Created };
    }

    private static BlobChunk[] Chunks(ID blobId, int count)
    {
      // Built in descending order, e.g. 2, 1, 0 for count 3, to test that reading sorts them.
      return Enumerable.Range(0, count)
        .Reverse()
        .Select(i => new BlobChunk { Id = Guid.NewGuid(), BlobId = blobId.Guid, Index = i, Data = new[] { (byte)i, (byte)7 }, Created = Created })
        .ToArray();
    }

    private static WorkflowEvent Event(string oldState, string newState, DateTime date)
    {
      return new WorkflowEvent { Language = "en", Version = 1, OldState = oldState, NewState = newState, Text = "moved", User = "admin", Date = date };
    }
  }
}
