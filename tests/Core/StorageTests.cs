/*
 * Tests for the local storage classes, run over one SQLite file created per test instance in a
 * temporary folder. The item, file and migration storages share the same query runner and so the
 * same database file. The tests insert rows, read them back by database, state and path, update
 * states and parents, and delete them, checking case handling and paging along the way. Dispose
 * removes the folder.
 */
namespace Sitecore.ExpressMigration.Tests.Core
{
  using System;
  using System.IO;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.LocalStorage.Sqlite;
  using Xunit;
  using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class StorageTests : IDisposable
  {
    private readonly string folder = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
    private readonly IDbQueryRunner runner;

    public StorageTests()
    {
      Directory.CreateDirectory(this.folder);
      // BinaryGUID=False stores GUIDs as text.
      this.runner = new DbQueryRunner($"Data Source={Path.Combine(this.folder, "ls.db")};BinaryGUID=False", new LocalStorageConnectionFactory());
    }

    public void Dispose()
    {
      Directory.Delete(this.folder, true);
    }

    [Theory]
    [InlineData(QueryConcurrencyMode.Shared)]
    [InlineData(QueryConcurrencyMode.Exclusive)]
    public void ItemOperationsRoundTripPerDatabase(QueryConcurrencyMode mode)
    {
      // A page size of 2 is smaller than the number of matching rows, so the lazy reads have to
      // fetch more than one page.
      var storage = new ItemOperationsStorage(this.runner) { QueryPageSize = 2 };
      var parent = Guid.NewGuid();
      var newParent = Guid.NewGuid();
      // Five rows: item0 to item3 in master and item4 in core. Even indexes are Queued and odd
      // ones Ignored, only item3 is volatile, and all share one parent.
      storage.Insert(Enumerable.Range(0, 5).Select(i => new ItemOperation
      {
        Database = i < 4 ? "master" : "core",
        ItemId = Guid.NewGuid(),
        ParentId = parent,
        Name = "item" + i,
        ModificationState = ModificationState.New,
        State = i % 2 == 0 ? OperationState.Queued : OperationState.Ignored,
        IsVolatile = i == 3
      }));

      // "MASTER" must match rows stored as "master". In master only item0 and item2 are Queued.
      // ToList finishes the paged read before the update below changes the state it filters on.
      var queued = storage.GetOperationsLazy("MASTER", OperationState.Queued, mode).ToList();
      storage.UpdateStateAndResult(queued.Select(o => new OperationStateAndResultUpdate(o.Id, OperationState.Done, OperationResult.Migrated)));
      // Moves rows whose parent is the old one regardless of state; the four master rows found
      // under newParent below confirm it.
      storage.UpdateParentId(parent, newParent);

      Assert.Equal(new[] { "item0", "item2" }, queued.Select(o => o.Name));
      Assert.Equal(2, storage.GetCount("master", OperationState.Done));
      Assert.Equal("item3", storage.GetVolatileOperationsLazy("master", mode).Single().Name);
      Assert.Equal(4, storage.GetOperations("master", newParent).Count);
      // The core row is counted on its own, so counts per database do not mix databases.
      Assert.Equal(1, storage.GetCount("core"));
    }

    [Fact]
    public void FileOperationsAreFoundByPathAndDeletedAll()
    {
      var storage = new FileOperationsStorage(this.runner);
      storage.Insert(new FileOperation { LocationKey = "website", Path = "/App_Data/a.txt", ModificationState = ModificationState.Modified, State = OperationState.Ignored });
      storage.Insert(new FileOperation { LocationKey = "website", Path = "/b.txt", ModificationState = ModificationState.New, State = OperationState.Unprocessed });

      // Location key and path are matched ignoring case: "WebSite" and "/app_data/A.TXT" find the
      // row stored as "website" and "/App_Data/a.txt".
      var found = storage.FindOperationByPath("WebSite", "/app_data/A.TXT");
      found.State = OperationState.Queued;
      storage.UpdateState(new[] { OperationStateUpdate.FromOperation(found) });

      Assert.Equal(ModificationState.Modified, found.ModificationState);
      // Only the updated row is Queued, and its stored path keeps its original case.
      Assert.Equal("/App_Data/a.txt", storage.GetOperationsLazy(OperationState.Queued, QueryConcurrencyMode.Shared).Single().Path);

      // Both tables share one database file: emptying one must not stop the other emptying.
      new ItemOperationsStorage(this.runner).DeleteAll();
      storage.DeleteAll();

      // After both deletions the file operations table is empty.
      Assert.Equal(0, storage.GetCount());
    }

    [Fact]
    public void MigrationRecordIsSavedReadBackAndDeleted()
    {
      var storage = new MigrationStorage(this.runner, new XmlMigrationSerializer());
      // When nothing is stored this returns a new record with null fields, which the final
      // assertion relies on.
      var migration = storage.GetOrCreateMigration();
      migration.EtalonInstanceInfo.Version = "8.2.160729";
      migration.SourceInstanceInfo.WebsiteFolder = @"C:\inetpub\source";
      migration.DisabledMigrationsInfo["file_system"] = true;
      // A nested dictionary must survive serialization; the "__Status" lookup below checks it.
      migration.MigrationRunnerStates["database_core"] = new Sitecore.ExpressMigration.Core.Collections.SerializableDictionary<string, string> { ["__Status"] = "Done" };

      storage.SaveMigration(migration);
      // Saving the record just read back must keep every value, so a read followed by a save loses
      // nothing.
      storage.SaveMigration(storage.GetOrCreateMigration());
      Migration readBack = storage.GetOrCreateMigration();

      Assert.Equal("8.2.160729", readBack.EtalonInstanceInfo.Version);
      Assert.Equal(@"C:\inetpub\source", readBack.SourceInstanceInfo.WebsiteFolder);
      Assert.True(readBack.DisabledMigrationsInfo["file_system"]);
      Assert.Equal("Done", readBack.MigrationRunnerStates["database_core"]["__Status"]);

      storage.DeleteMigration();

      // After deletion a new, empty record is created instead of the deleted one being returned.
      Assert.Null(storage.GetOrCreateMigration().EtalonInstanceInfo.Version);
    }
  }
}
