/*
 * Tests for the population processors that decide whether a file or an item differs between a
 * source and a comparison instance. The file cases build two small folders under a temporary root
 * and run the existence, size and hash resolvers in that order, then create the file operation.
 * The item cases build two SQLite databases with the same item schema, fetch the item record, and
 * resolve its state by existence and then by hash. The constructor creates the temporary root, and
 * Dispose deletes it along with everything the tests wrote.
 */
namespace Sitecore.ExpressMigration.Tests.Core
{
  using System;
  using System.IO;
  using System.IO.Abstractions;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Database.Sqlite;
  using Sitecore.ExpressMigration.Core.Database.SqlServer;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;
  using Sitecore.ExpressMigration.Core.Hashing;
  using Sitecore.ExpressMigration.Core.ItemInfo;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile;
  using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem;
  using Xunit;
  using ILogger = Sitecore.ExpressMigration.Core.Diagnostics.ILogger;

  public class PopulationTests : IDisposable
  {
    /// <summary>
    /// Schema of the four item tables that the item data provider reads, declared with SQLite
    /// column types.
    /// </summary>
    private const string ItemTables = @"
      CREATE TABLE Items (ID UNIQUEIDENTIFIER, Name TEXT, TemplateID UNIQUEIDENTIFIER, MasterID UNIQUEIDENTIFIER, ParentID UNIQUEIDENTIFIER, Created DATETIME, Updated DATETIME);
      CREATE TABLE SharedFields (Id UNIQUEIDENTIFIER, ItemId UNIQUEIDENTIFIER, FieldId UNIQUEIDENTIFIER, Value TEXT, Created DATETIME, Updated DATETIME);
      CREATE TABLE UnversionedFields (Id UNIQUEIDENTIFIER, ItemId UNIQUEIDENTIFIER, Language TEXT, FieldId UNIQUEIDENTIFIER, Value TEXT, Created DATETIME, Updated DATETIME);
      CREATE TABLE VersionedFields (Id UNIQUEIDENTIFIER, ItemId UNIQUEIDENTIFIER, Language TEXT, Version INTEGER, FieldId UNIQUEIDENTIFIER, Value TEXT, Created DATETIME, Updated DATETIME);";

    /// <summary>
    /// Static, so the source and comparison databases in a case hold the same item and field ids,
    /// which the comparison needs in order to match them.
    /// </summary>
    private static readonly Guid ItemId = Guid.NewGuid();
    private static readonly Guid ParentId = Guid.NewGuid();
    private static readonly Guid FieldId = Guid.NewGuid();

    private readonly string folder = Path.Combine(Path.GetTempPath(), "population-" + Guid.NewGuid().ToString("N"));

    public PopulationTests()
    {
      Directory.CreateDirectory(this.folder);
    }

    public void Dispose()
    {
      Directory.Delete(this.folder, true);
    }

    /// <summary>
    /// "abcd" and "abc" differ in size. "abd" and "abc" are the same size with different content,
    /// so that Modified case can only be decided by hash.
    /// </summary>
    [Theory]
    [InlineData(EntityExistence.SourceOnly, null, "abc", ModificationState.New)]
    [InlineData(EntityExistence.ComparisonOnly, "abc", null, ModificationState.Deleted)]
    [InlineData(EntityExistence.Both, "abc", "abc", ModificationState.Equal)]
    [InlineData(EntityExistence.Both, "abcd", "abc", ModificationState.Modified)]
    [InlineData(EntityExistence.Both, "abd", "abc", ModificationState.Modified)]
    public void FileStateIsResolvedByExistenceSizeAndHash(EntityExistence existence, string comparisonContent, string sourceContent, ModificationState expected)
    {
      var args = new PopulateSingleFileArgs("/media/a.txt", existence, this.CreateLocation("comparison", comparisonContent), this.CreateLocation("source", sourceContent));

      // The order matters: existence first, then size, then hash. Each resolver works from the
      // state the previous one left, and CreateFileOperation runs last on the final state.
      new ResolveFileModificationByExistence().Process(args);
      new ResolveFileModificationStateBySize().Process(args);
      new ResolveFileModificationStateByHash().Process(args);
      new CreateFileOperation().Process(args);

      Assert.Equal(expected, args.ModificationState);
      // Only a new file leaves its operation Unprocessed; the Deleted, Modified and Equal cases
      // all end up Ignored.
      Assert.Equal(expected == ModificationState.New ? OperationState.Unprocessed : OperationState.Ignored, args.FileOperation.State);
    }

    [Theory]
    [InlineData(EntityExistence.SourceOnly, false, null, ModificationState.New)]
    [InlineData(EntityExistence.ComparisonOnly, false, "value", ModificationState.Deleted)]
    [InlineData(EntityExistence.Both, false, "value", ModificationState.Equal)]
    [InlineData(EntityExistence.Both, false, "changed", ModificationState.Modified)]
    [InlineData(EntityExistence.Both, true, "value", ModificationState.Modified)]
    public void ItemStateIsResolvedByExistenceAndHash(EntityExistence existence, bool moved, string comparisonValue, ModificationState expected)
    {
      // The source holds the item in every case except ComparisonOnly. A null comparisonValue
      // leaves the comparison database empty, which gives SourceOnly.
      var source = this.CreateItemInfo("source", existence != EntityExistence.ComparisonOnly ? "value" : null, ParentId);
      // The moved case keeps the same field value under a different parent, so the parent must be
      // part of what the hash compares.
      var comparison = this.CreateItemInfo("comparison", comparisonValue, moved ? Guid.NewGuid() : ParentId);
      var args = new PopulateSingleItemArgs(new ID(ItemId), existence, source, comparison);

      // Must run before the resolvers, which compare the records it fetches.
      new FetchItemRecord().Process(args);
      new ResolveItemModificationStateByExistence().Process(args);
      new ResolveItemModificationStateByHash().Process(args);

      Assert.Equal(expected, args.ItemModificationState);
    }

    /// <summary>
    /// Always creates root/name/media but writes a.txt only when content is given, so null content
    /// means the file is absent from that location.
    /// </summary>
    private IReadOnlyLocationProvider CreateLocation(string name, string content)
    {
      var root = Path.Combine(this.folder, name);
      Directory.CreateDirectory(Path.Combine(root, "media"));
      if (content != null)
      {
        File.WriteAllText(Path.Combine(root, "media", "a.txt"), content);
      }

      return new LocalLocationProvider("website", root, new FileFilter(), new Md5HashEngine(), new FileSystem(), new PathHelper());
    }

    /// <summary>
    /// A database with the item, when a field value is given, under the given parent.
    /// </summary>
    private IItemInfoProvider CreateItemInfo(string name, string fieldValue, Guid parentId)
    {
      // One SQLite file per name; BinaryGUID=False stores GUIDs as text.
      var runner = new DbQueryRunner($"Data Source={Path.Combine(this.folder, name + ".db")};BinaryGUID=False", new SqliteConnectionFactory());
      // The tables are created even when no rows follow, so a missing item reads as absent instead
      // of failing on a missing table.
      runner.Execute(ItemTables);
      if (fieldValue != null)
      {
        // A fixed template id used in both databases, so the template never makes source and
        // comparison differ.
        var template = new Guid("76036F5E-CBCE-46D1-AF0A-4143F9B557AA");
        // The timestamps are taken at insert time and so differ between source and comparison. The
        // Equal case still expects a match, so these values do not decide the state.
        runner.Execute("INSERT INTO Items VALUES (@ItemId, 'Home', @template, @master, @parentId, @now, @now)", new { ItemId, template, master = Guid.Empty, parentId, now = DateTime.UtcNow });
        runner.Execute("INSERT INTO SharedFields VALUES (@id, @ItemId, @FieldId, @fieldValue, @now, @now)", new { id = Guid.NewGuid(), ItemId, FieldId, fieldValue, now = DateTime.UtcNow });
      }

      var hashCalculator = new ItemHashCalculator(new Md5HashEngine(), new System.Collections.Generic.List<ID>());
      // Items are read through the SQL Server item data provider over the SQLite runner, with log
      // output discarded.
      return new DatabaseItemInfoProvider(name, new SqlServerItemDataProvider(runner, new NullLogger()), hashCalculator);
    }

    /// <summary>
    /// Discards every message; LogFilePath is null because nothing is ever written.
    /// </summary>
    private class NullLogger : ILogger
    {
      public string LogFilePath => null;

      public void Debug(string message)
      {
      }

      public void Error(string message)
      {
      }

      public void Error(string message, Exception exception)
      {
      }

      public void Info(string message)
      {
      }

      public void Warn(string message)
      {
      }

      public void Warn(string message, Exception exception)
      {
      }
    }
  }
}
