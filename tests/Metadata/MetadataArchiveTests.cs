/*
 * Tests migration against a metadata archive, using a program started from a temp program folder,
 * source and target instance folders, and a Migration without a comparison instance.
 * SeedSourceAndArchive writes the source's items and files through the program's providers. It
 * then builds an archive from the source's own metadata with planned differences, zipped into the
 * metadata folder under the name the context builder looks for. One test builds the context and
 * runs population; the others check the pipeline processor's condition and the error raised when
 * no archive exists. Dispose removes the temp folders, plus the archive and its extracted folder
 * from the shared metadata folder.
 */
namespace Sitecore.ExpressMigration.Tests.Metadata
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Data.Security;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Hashing;
  using Sitecore.ExpressMigration.Core.ItemInfo;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Migration.Context;
  using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Core.Population;
  using Sitecore.ExpressMigration.Metadata.Domain;
  using Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeMigrationContext;
  using Sitecore.ExpressMigration.Metadata.Domain.Providers;
  using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;
  using Sitecore.ExpressMigration.Metadata.Models;
  using Sitecore.ExpressMigration.Tests.Start;
  using Xunit;

  /// <summary>
  /// The job "migrate against a metadata archive": the migration uses no comparison instance, so the configured
  /// migration-context pipeline reads it from metadata/Metadata {source version}.zip in the program folder (here the
  /// test's folder), and population compares the source's items and files with the archive's.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class MetadataArchiveTests : IDisposable
  {
    /// <summary>
    /// The version is part of the archive's file name, and the context builder looks the archive up
    /// by the source's version.
    /// </summary>
    private const string SourceVersion = "8.1 rev. 0";

    /// <summary>
    /// This folder lies under the test assembly's folder and is shared by all tests, so Dispose
    /// must remove what each test puts there.
    /// </summary>
    private static readonly string MetadataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileNames.Metadata);

    /// <summary>
    /// These are the same ids as in the end-to-end seed; only those used here are declared.
    /// </summary>
    private static readonly ID RootId = new ID("{11111111-1111-1111-1111-111111111111}");
    private static readonly ID ContentId = new ID("{0DE95AE4-41AB-4D01-9EB0-67441B7C2450}");
    private static readonly ID TemplateId = new ID("{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}");
    private static readonly ID TitleFieldId = new ID("{75577384-3C97-45DA-A847-81B00500E250}");
    private static readonly ID EqualId = new ID("{E0000000-0000-0000-0000-000000000001}");
    private static readonly ID ModifiedId = new ID("{E0000000-0000-0000-0000-000000000002}");
    private static readonly ID DeletedId = new ID("{E0000000-0000-0000-0000-000000000003}");
    private static readonly ID NewId = new ID("{E0000000-0000-0000-0000-000000000004}");

    private readonly ProgramFolder program = new ProgramFolder();

    private readonly InstanceFolder source = new InstanceFolder("metadata-source");

    private readonly InstanceFolder target = new InstanceFolder("metadata-target");

    /// <summary>
    /// The archive's contents are assembled in this folder before zipping.
    /// </summary>
    private readonly string archiveFolder = Path.Combine(Path.GetTempPath(), "metadata-archive-" + Guid.NewGuid().ToString("N"));

    private readonly Migration migration = new Migration();

    private readonly IFactory factory;

    public MetadataArchiveTests()
    {
      // Includes the data provider configuration copied to the test output.
      this.program.AddIncludeFromOutput("SqlServerStandIn.config");
      // Points the database folder inside the program folder, so the databases are removed with
      // it.
      this.program.AddInclude(
        "zzz.Metadata.Tests.config",
        "<configuration " + InstanceFolder.Namespaces + "><sitecore><settings><setting name=\"SqlServerStandIn.DatabaseFolder\" set:value=\"" +
        Path.Combine(this.program.Folder, "Data") + "\" /></settings></sitecore></configuration>");
      // Start comes after the includes are added, so the started program's configuration contains
      // them.
      this.factory = this.program.Start();

      this.migration.SourceInstanceInfo = this.source.CreateInstanceInfo(SourceVersion);
      this.migration.TargetInstanceInfo = this.target.CreateInstanceInfo("8.2 rev. 160729");
      // Without a comparison instance, the context builder takes the comparison from the metadata
      // archive.
      this.migration.UseComparisonInstance = false;
    }

    public void Dispose()
    {
      this.program.Dispose();
      this.source.Dispose();
      this.target.Dispose();
      // Each folder is removed only if present; a test that fails before extraction leaves no
      // extracted folder.
      foreach (var path in new[] { this.archiveFolder, Path.Combine(MetadataFolder, "Metadata " + SourceVersion) })
      {
        if (Directory.Exists(path))
        {
          Directory.Delete(path, true);
        }
      }

      File.Delete(Path.Combine(MetadataFolder, "Metadata " + SourceVersion + ".zip"));
    }

    [Fact]
    public void Population_WithoutAComparisonInstance_ComparesTheSourceWithTheArchive()
    {
      this.SeedSourceAndArchive();

      // Building the context finds and reads the archive for the source version.
      var context = new MigrationContextBuilder().BuildMigrationContext(this.migration);

      // The comparison is served from the archive: items through metadata providers, files through
      // the website and data locations, and configuration and accounts from the archive's files.
      Assert.IsType<MetadataItemInfoProvider>(context.Comparison.ItemInfoProviders.Master);
      Assert.Equal(new[] { "website", "data" }, context.Comparison.Locations.Providers.Select(location => location.Key));
      Assert.True(context.Comparison.Locations.Configuration.FileExists("web.config"));
      Assert.Equal("sitecore\\admin", context.Comparison.SecurityProvider.GetUserKeys().Single().LoweredUserName);

      // The migration is saved before population runs.
      ServiceLocator.MigrationStorage.SaveMigration(this.migration);
      new PopulationManager(this.factory.CreateObject<IPluginManager>("pluginManager"))
        .Run(new FixedPopulationMigrationContextSource(context), new PopulationStatusTracker());

      // Keyed by the raw Guid, as operations store item ids.
      var items = ServiceLocator.ItemOperationsStorage.GetAllLazy("master").ToDictionary(operation => operation.ItemId, operation => operation.ModificationState);
      // Equal's and Modified's archive hashes were taken from the source itself; Modified differs
      // only because its hash was overwritten with "0".
      Assert.Equal(ModificationState.Equal, items[EqualId.Guid]);
      Assert.Equal(ModificationState.Modified, items[ModifiedId.Guid]);
      // Deleted is only in the archive, and New only in the source.
      Assert.Equal(ModificationState.Deleted, items[DeletedId.Guid]);
      Assert.Equal(ModificationState.New, items[NewId.Guid]);
      // The core database holds only the root on both sides, so it has a single Equal operation.
      Assert.Equal(ModificationState.Equal, ServiceLocator.ItemOperationsStorage.GetAllLazy("core").Single().ModificationState);

      // Paths are lower-cased with forward slashes and prefixed with the location key, so the
      // website and data entries for the same file stay distinct.
      var files = ServiceLocator.FileOperationsStorage.GetAllLazy()
        .ToDictionary(operation => operation.LocationKey + ":" + operation.Path.Replace('\\', '/').ToLowerInvariant(), operation => operation.ModificationState);
      Assert.Equal(ModificationState.Equal, files["website:bin/sitecore.kernel.dll"]);
      // page.aspx holds "page 2" in the source, while the archive recorded the hash of "page 1".
      Assert.Equal(ModificationState.Modified, files["website:layouts/page.aspx"]);
      Assert.Equal(ModificationState.Deleted, files["website:layouts/removed.aspx"]);
      Assert.Equal(ModificationState.New, files["website:layouts/custom.aspx"]);
      // license.xml appears twice: under the website and under the data location.
      Assert.Equal(ModificationState.Equal, files["website:app_data/license.xml"]);

      // The data folder's files are named relative to the data folder on both sides.
      Assert.Equal(ModificationState.Equal, files["data:license.xml"]);
    }

    [Fact]
    public void CreateComparisonMetadataInstance_ActsOnlyWhenTheMigrationUsesNoComparisonInstance()
    {
      // The recording service keeps the names of the pipelines it is asked to run.
      var pipelines = new RecordingPipelineService();
      var processor = new CreateComparisonMetadataInstance(pipelines);

      // For a migration that uses a comparison instance, the processor runs nothing.
      processor.Process(new InitializeMigrationContextArgs(new Migration { UseComparisonInstance = true }));
      Assert.Empty(pipelines.Names);

      // The pipeline runs, but sets no instance here.
      Assert.ThrowsAny<Exception>(() => processor.Process(new InitializeMigrationContextArgs(this.migration)));
      // Exactly this one pipeline name is requested.
      Assert.Equal(new[] { "initialize.initializeComparisonMetadataInstance" }, pipelines.Names);
    }

    [Fact]
    public void BuildMigrationContext_WithoutAnArchiveForTheSourceVersion_NamesTheVersion()
    {
      // No archive exists for the version because nothing was seeded in this test.
      var exception = Assert.ThrowsAny<Exception>(() => new MigrationContextBuilder().BuildMigrationContext(this.migration));

      // ToString includes inner exceptions, so the message is found even when it is wrapped.
      Assert.Contains("Metadata archive is not found for Sitecore 8.1 rev. 0.", exception.ToString());
    }

    /// <summary>
    /// The source (its databases through the program's data providers) and, from it, the archive of the clean
    /// instance: the item "Modified" and the file page.aspx differ, "Deleted" and removed.aspx are only in the
    /// archive, "New" and Custom.aspx only in the source.
    /// </summary>
    private void SeedSourceAndArchive()
    {
      // Providers come from the started program's configuration, so the data lands in the
      // program's databases.
      var providers = this.factory.CreateObject<IDataProviderFactory>("dataProviders/dataProviderFactory");
      var infoProviders = this.factory.CreateObject<IDatabaseItemInfoProviderFactory>("itemInfo/itemInfoProviderFactory");
      var core = providers.CreateItemDataProvider(this.migration.SourceInstanceInfo.CoreConnectionString);
      var master = providers.CreateItemDataProvider(this.migration.SourceInstanceInfo.MasterConnectionString);
      core.RewriteItem(Item(RootId, ID.Empty, "sitecore"));
      // Deleted is left out of the source's master, so it exists only in the archive.
      foreach (var item in new[] { Item(RootId, ID.Empty, "sitecore"), Item(ContentId, RootId, "content"), Item(EqualId, ContentId, "Equal"), Item(ModifiedId, ContentId, "Modified"), Item(NewId, ContentId, "New") })
      {
        master.RewriteItem(item);
      }

      // These read the same databases to compute the metadata the archive will hold.
      var sourceCore = infoProviders.CreateItemInfoProvider(Constants.CoreDatabaseName, core);
      var sourceMaster = infoProviders.CreateItemInfoProvider(Constants.MasterDatabaseName, master);
      var coreItems = new Dictionary<Guid, ItemMetadata> { [RootId.Guid] = Metadata(sourceCore, RootId) };
      // New is left out, so the archive has no entry for it.
      var masterItems = new[] { RootId, ContentId, EqualId, ModifiedId }.ToDictionary(id => id.Guid, id => Metadata(sourceMaster, id));
      // Overwriting the hash makes Modified differ from the source without changing the source.
      masterItems[ModifiedId.Guid].Hash = "0";
      masterItems[DeletedId.Guid] = new ItemMetadata { Name = "Deleted", ParentId = ContentId.Guid, TemplateId = TemplateId.Guid, Hash = "0" };

      // The source's files keep mixed case, while the archive's keys use lower case and
      // backslashes.
      this.source.WriteFile("bin/Sitecore.Kernel.dll", "kernel");
      this.source.WriteFile("layouts/Page.aspx", "page 2");
      this.source.WriteFile("layouts/Custom.aspx", "custom");
      this.source.WriteFile("App_Data/license.xml", "license");
      // Hashes come from the program's file hash engine over the UTF-8 text. Only page.aspx, whose
      // text differs, and removed.aspx, which the source lacks, differ from the source.
      var files = new Dictionary<string, FileMetadata>
      {
        [@"bin\sitecore.kernel.dll"] = this.FileEntry("kernel"),
        [@"layouts\page.aspx"] = this.FileEntry("page 1"),
        [@"layouts\removed.aspx"] = this.FileEntry("removed"),
        [@"app_data\license.xml"] = this.FileEntry("license")
      };

      // The archive's web.config sets DataFolder to App_Data, which gives the data location.
      var configs = Path.Combine(this.archiveFolder, FileNames.Configs);
      Directory.CreateDirectory(configs);
      File.WriteAllText(Path.Combine(configs, "web.config"), "<configuration><sitecore><settings><setting name=\"DataFolder\" value=\"App_Data\" /></settings></sitecore></configuration>");
      var serializer = this.factory.CreateObject<IMetadataSerializer>("metadata/serializer");
      // Each metadata set is written under its own file name through the configured serializer.
      serializer.WriteToFile(Path.Combine(this.archiveFolder, Constants.CoreDatabaseName), coreItems);
      serializer.WriteToFile(Path.Combine(this.archiveFolder, Constants.MasterDatabaseName), masterItems);
      serializer.WriteToFile(Path.Combine(this.archiveFolder, FileNames.Files), files);
      // These security files are written empty; only the users file holds a row.
      foreach (var name in new[] { FileNames.Apps, FileNames.Membership, FileNames.Profiles, FileNames.Roles, FileNames.RolesInRoles })
      {
        serializer.WriteToFile(Path.Combine(this.archiveFolder, string.Format(FileNames.SecurityTemplate, name)), new object[0]);
      }

      // Writes a single admin user key with new ids.
      serializer.WriteToFile(
        Path.Combine(this.archiveFolder, string.Format(FileNames.SecurityTemplate, FileNames.Users)),
        new[] { new UserRowKey { ApplicationId = Guid.NewGuid(), UserId = Guid.NewGuid(), LoweredUserName = "sitecore\\admin" } });

      // The metadata folder may not exist yet in the test output.
      Directory.CreateDirectory(MetadataFolder);
      // The archive is zipped under the template name for the source version, which is where the
      // context builder looks.
      this.factory.CreateObject<IArchiver>("metadata/archiver").CreateArchive(this.archiveFolder, Path.Combine(MetadataFolder, string.Format(FileNames.ArchiveTemplate, SourceVersion)));
    }

    /// <summary>
    /// One shared Title field holds the item's name and the timestamps are fixed, so item hashes
    /// are stable.
    /// </summary>
    private static ItemRecord Item(ID id, ID parentId, string name)
    {
      var date = new DateTime(2020, 1, 2, 3, 4, 5);
      var row = new ItemRow { ItemId = id, Name = name, TemplateId = TemplateId, MasterId = ID.Empty, ParentId = parentId, Created = date, Updated = date };
      return new ItemRecord(row, new[] { new FieldRow { Id = ID.NewId(), FieldId = TitleFieldId, FieldType = FieldRowType.Shared, Value = name, Created = date, Updated = date } });
    }

    private static ItemMetadata Metadata(IItemInfoProvider provider, ID id)
    {
      // The row and hash come from the provider built over the source's databases, so unchanged
      // items compare equal.
      var row = provider.GetItemRow(id);
      return new ItemMetadata { Name = row.Name, ParentId = row.ParentId.Guid, TemplateId = row.TemplateId.Guid, Hash = provider.GetItemHash(id) };
    }

    private FileMetadata FileEntry(string content)
    {
      var bytes = Encoding.UTF8.GetBytes(content);
      using (var stream = new MemoryStream(bytes))
      {
        // Size is the byte count of the UTF-8 text the hash was computed over.
        return new FileMetadata { Hash = this.factory.CreateObject<IHashEngine>("files/hashEngine").ComputeHash(stream), Size = bytes.Length };
      }
    }
  }
}
