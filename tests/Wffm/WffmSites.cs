/*
 * Builds, in a fresh temporary folder, everything a forms migration test needs: a source website
 * folder holding the module's assembly file and an App_Data folder, SQLite forms databases in the
 * source and target schemas, and comparison, source and target instances whose core and master
 * databases live in Db. The constructor sets these up in order, because the target forms file and
 * all three instances go through Db, and Dispose releases Db and deletes the folder. Static
 * helpers build item rows, field rows and queued operations stamped with the fixed Date. The
 * Create methods hand out plugins, provider factories and single-item migration arguments over the
 * same Db and runner factory.
 */
namespace Sitecore.ExpressMigration.Tests.Wffm
{
  using System;
  using System.Collections.Generic;
  using System.Data.SQLite;
  using System.IO;
  using System.IO.Abstractions;
  using System.Linq;
  using Sitecore.ExpressMigration.Core;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;
  using Sitecore.ExpressMigration.Core.Hashing;
  using Sitecore.ExpressMigration.Core.Helpers;
  using Sitecore.ExpressMigration.Core.ItemInfo;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem;
  using Sitecore.ExpressMigration.Stubs.SqlServer;
  using Sitecore.ExpressMigration.Tests.SqlServerStub;
  using Sitecore.ExpressMigration.Wffm;
  using Sitecore.ExpressMigration.Wffm.Database;
  using Sitecore.ExpressMigration.Wffm.Strategy;
  using Sitecore.ExpressMigration.Wffm.Versioning;

  /// <summary>
  /// A source website with the module installed and its forms database (SQLite, in the website's App_Data), the
  /// comparison, source and target CMS databases and the target forms database (on the SQL Server stand-in), the
  /// local storage with the migration record, and the migration context over all of it.
  /// </summary>
  public sealed class WffmSites : IDisposable
  {
    /// <summary>
    /// This path is relative to the website, and CreateSourceFormsDatabase writes the file at
    /// App_Data/forms.db under SourceWebsite, so the two paths must stay in step.
    /// </summary>
    public const string SourceFormsConnectionString = "Data Source=App_Data/forms.db";

    /// <summary>
    /// Its catalog Sitecore_Wffm is the name whose file in Db.Connections CreateTargetFormsDatabase
    /// fills, so runners from TargetForms read the tables that method created.
    /// </summary>
    public const string TargetFormsConnectionString = "Data Source=(local);Initial Catalog=Sitecore_Wffm;Integrated Security=True";

    public static readonly SitecoreVersion SourceModuleVersion = SitecoreVersion.Parse("2.4 rev. 151103");

    public static readonly SitecoreVersion TargetModuleVersion = SitecoreVersion.Parse("8.2 rev. 160801");

    public static readonly ID FormTemplateId = new ID("{FFB1DA32-2764-47DB-83B0-95B843546A7E}");
    public static readonly ID TrackingFieldId = new ID("{B0A67B2A-8B07-4E0B-8809-69F751709806}");
    public static readonly ID SaveActionsFieldId = new ID("{A7F779B9-5FCF-45CC-866B-7C973F5C4FAC}");
    public static readonly ID EventNameFieldId = new ID("{AC6BA888-4213-43BD-B787-D8DA2B6B881F}");
    public static readonly ID DictionaryEntryTemplateId = new ID("{6D1CD897-1936-4A3A-A511-289A94C2A7B1}");
    /// <summary>
    /// CreateInstance gives this ID to the root item named sitecore in every core and master
    /// database.
    /// </summary>
    public static readonly ID RootId = new ID("{11111111-1111-1111-1111-111111111111}");

    /// <summary>
    /// This value is both Created and Updated on every item and field row built here, and the
    /// Timestamp of every source form row.
    /// </summary>
    public static readonly DateTime Date = new DateTime(2020, 1, 2, 3, 4, 5);

    /// <summary>
    /// CreateFormDataProviderFactory and TargetForms both use this factory, so the plugin and the
    /// test's own queries of the target forms database share its settings and Db.Connections.
    /// </summary>
    private readonly IDbQueryRunnerFactory runnerFactory;

    public WffmSites()
    {
      this.Db = new StandInDatabase();
      // The N format gives 32 hex digits without hyphens, so each instance of this class gets its
      // own folder and repeated or parallel runs don't share files.
      this.Folder = Path.Combine(Path.GetTempPath(), "wffm-" + Guid.NewGuid().ToString("N"));
      this.SourceWebsite = Path.Combine(this.Folder, "source", "Website");
      Directory.CreateDirectory(Path.Combine(this.SourceWebsite, "bin"));
      Directory.CreateDirectory(Path.Combine(this.SourceWebsite, "App_Data"));
      // Only the source website gets a bin folder with this file; the comparison and target
      // website folders are not created here.
      File.WriteAllText(Path.Combine(this.SourceWebsite, "bin", "Sitecore.Forms.Core.dll"), "module");

      this.runnerFactory = new RetryingDbQueryRunnerFactory(new Retryer(0, 1));
      // This call must come after Db is created, since it uses Db's folder and connections, and
      // before any call to TargetForms.
      this.CreateTargetFormsDatabase();

      var comparison = this.CreateInstance("comparison", Path.Combine(this.Folder, "comparison", "Website"), "7.2 rev. 0");
      this.Source = this.CreateInstance("source", this.SourceWebsite, "7.2 rev. 0");
      this.Target = this.CreateInstance("target", Path.Combine(this.Folder, "target", "Website"), "8.2 rev. 160729");
      // The comparison instance reuses the item info providers, locations and security data of the
      // instance built under the name comparison; that instance's version is not passed on.
      this.Comparison = new ComparisonInstance(comparison.ItemInfoProviders, comparison.Locations, comparison.SecurityDataProvider);
      this.Context = new MigrationContext(this.Comparison, this.Source, this.Target);
    }

    public StandInDatabase Db { get; }

    public string Folder { get; }

    public string SourceWebsite { get; }

    public IInstance Source { get; }

    public IInstance Target { get; }

    public IComparisonInstance Comparison { get; }

    public MigrationContext Context { get; }

    public static ItemRecord Item(ID id, ID parentId, ID templateId, string name, params FieldRow[] fields)
    {
      // MasterId is always empty, Created and Updated both take Date, and the fields are attached
      // as given.
      var row = new ItemRow { ItemId = id, Name = name, TemplateId = templateId, MasterId = ID.Empty, ParentId = parentId, Created = Date, Updated = Date };
      return new ItemRecord(row, fields);
    }

    public static FieldRow Field(ID fieldId, string value, string language = null, int version = 0)
    {
      // The kind follows from the arguments: no language gives Shared whatever the version, a
      // language with version 0 gives Unversioned, and any other version gives Versioned. For
      // example, Field(id, "x", "en", 1) is Versioned, while Field(id, "x", null, 3) is Shared but
      // still stores Version 3.
      var type = language == null ? FieldRowType.Shared : version == 0 ? FieldRowType.Unversioned : FieldRowType.Versioned;
      // Each call gets a new row Id, so two calls for the same field make two distinct rows.
      return new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = type, Language = language, Version = version, Value = value, Created = Date, Updated = Date };
    }

    public static ItemOperation Operation(string database, ItemRecord item, ModificationState state)
    {
      // The IDs are turned into Guids, and every operation starts Queued whatever modification
      // state it carries.
      return new ItemOperation
             {
               Database = database,
               ItemId = item.ItemDefinition.ItemId.Guid,
               ParentId = item.ItemDefinition.ParentId.Guid,
               Name = item.ItemDefinition.Name,
               ModificationState = state,
               State = OperationState.Queued
             };
    }

    /// <summary>
    /// The plugin over the stand-in's factories of this class's databases.
    /// </summary>
    public WffmPlugin CreatePlugin()
    {
      // The same repository goes to the strategy factory and to the plugin, so both work with one
      // repository.
      var versions = new WffmVersionInfoRepository();
      // Each call builds a new plugin over a new provider factory.
      return new WffmPlugin(new StrategyFactory(this.CreateFormDataProviderFactory(), versions), versions);
    }

    public FormDataProviderFactory CreateFormDataProviderFactory()
    {
      return new FormDataProviderFactory(this.runnerFactory, new SqliteBulkInsertFactory(this.Db.Connections), new SqLiteConnectionStringTuner(), this.Db.Connections);
    }

    public MigrateSingleItemArgs CreateMigrateSingleItemArgs(ItemOperation operation, IItemOperationsStorage itemOperations, IFileOperationsStorage fileOperations)
    {
      // Only the master databases go into the arguments; the core databases are not passed.
      var source = this.Source.ItemDataProviders.Master;
      var target = this.Target.ItemDataProviders.Master;
      return new MigrateSingleItemArgs(
        this.Source.Version,
        source,
        target,
        this.Source.Locations,
        this.Target.Locations,
        itemOperations,
        fileOperations,
        operation,
        new DatabaseTemplateInfoProvider(source),
        new DatabaseTemplateInfoProvider(target),
        false);
    }

    /// <summary>
    /// The source forms database in the schema of the module's 2.4 version.
    /// </summary>
    public void CreateSourceFormsDatabase(IEnumerable<Guid> formIds, IEnumerable<(Guid FormId, string Name, string Value)> fields)
    {
      // The file always goes under SourceWebsite. Calling this method twice on one instance fails,
      // because the CREATE TABLE statements have no IF NOT EXISTS.
      var file = Path.Combine(this.SourceWebsite, "App_Data", "forms.db");
      this.Execute(
        $"Data Source={file}",
        "CREATE TABLE [Form] ([Id] UNIQUEIDENTIFIER PRIMARY KEY, [FormItemId] UNIQUEIDENTIFIER, [SessionId] UNIQUEIDENTIFIER, [Timestamp] DATETIME, [Data] TEXT);" +
        "CREATE TABLE [Field] ([Id] UNIQUEIDENTIFIER PRIMARY KEY, [FieldId] UNIQUEIDENTIFIER, [FormId] UNIQUEIDENTIFIER, [Value] TEXT, [Data] TEXT, [FieldName] TEXT);");
      // SessionId is set to the form's own Id and FormItemId to a new random Guid, so a test can
      // predict only Id and SessionId.
      this.Execute(
        $"Data Source={file}",
        "INSERT INTO [Form] VALUES (@id, @formItemId, @sessionId, @timestamp, 'form data')",
        formIds.Select(id => new Dictionary<string, object> { ["id"] = id, ["formItemId"] = Guid.NewGuid(), ["sessionId"] = id, ["timestamp"] = Date }).ToArray());
      // Each field row gets a new random Id and FieldId. A field is tied to its form only through
      // FormId, which the caller supplies.
      this.Execute(
        $"Data Source={file}",
        "INSERT INTO [Field] VALUES (@id, @fieldId, @formId, @value, 'field data', @name)",
        fields.Select(f => new Dictionary<string, object> { ["id"] = Guid.NewGuid(), ["fieldId"] = Guid.NewGuid(), ["formId"] = f.FormId, ["value"] = f.Value, ["name"] = f.Name }).ToArray());
    }

    public IDbQueryRunner TargetForms()
    {
      return this.runnerFactory.CreateRunner(TargetFormsConnectionString, this.Db.Connections);
    }

    public void Dispose()
    {
      // Db is disposed first, and then the whole temporary tree is deleted recursively.
      this.Db.Dispose();
      try
      {
        // If the delete throws an IOException, for example because a file is still open, the
        // folder is left behind and the test does not fail; any other exception still propagates.
        Directory.Delete(this.Folder, true);
      }
      catch (IOException)
      {
      }
    }

    /// <summary>
    /// The module's 8.2 tables, in the stand-in's file for the target forms database.
    /// </summary>
    private void CreateTargetFormsDatabase()
    {
      // The folder must exist before SQLite can create the database file inside it.
      Directory.CreateDirectory(this.Db.Folder);
      // BinaryGUID=False makes System.Data.SQLite store Guid values as text in this file, while
      // the source file keeps the library's binary default.
      this.Execute(
        $"Data Source={this.Db.Connections.GetDatabaseFile("Sitecore_Wffm")};BinaryGUID=False",
        "CREATE TABLE [FormData] ([Id] UNIQUEIDENTIFIER PRIMARY KEY, [FormItemId] UNIQUEIDENTIFIER, [InteractionId] UNIQUEIDENTIFIER, [ContactId] UNIQUEIDENTIFIER, [Timestamp] DATETIME, [Data] NTEXT);" +
        "CREATE TABLE [FieldData] ([Id] UNIQUEIDENTIFIER PRIMARY KEY, [FormId] UNIQUEIDENTIFIER, [FieldItemId] UNIQUEIDENTIFIER, [FieldName] NVARCHAR(256), [Value] NTEXT, [Data] NTEXT);");
    }

    private Instance CreateInstance(string name, string website, string version)
    {
      // The instance name goes into both catalog names, so comparison, source and target each get
      // their own core and master databases in Db.
      var coreConnection = $"Data Source=(local);Initial Catalog=wffm_{name}_core;Integrated Security=True";
      var masterConnection = $"Data Source=(local);Initial Catalog=wffm_{name}_master;Integrated Security=True";
      var core = this.Db.Providers.CreateItemDataProvider(coreConnection);
      var master = this.Db.Providers.CreateItemDataProvider(masterConnection);
      // Each database starts with only the root item, whose parent and template IDs are empty.
      core.RewriteItem(Item(RootId, ID.Empty, ID.Empty, "sitecore"));
      master.RewriteItem(Item(RootId, ID.Empty, ID.Empty, "sitecore"));
      var hashCalculator = new ItemHashCalculator(new Md5HashEngine(), new List<ID>());
      // This one local location, named website and rooted at the given path, serves both as the
      // only location and as the default one.
      var location = new LocalLocationProvider("website", website, new FileFilter(), new Md5HashEngine(), new FileSystem(), new PathHelper());
      // Security data is read through the core connection string, and the version string is parsed
      // in the same format as the module versions above.
      return new Instance(
        new DefaultInstanceConfigurationReader(location, new UnusedConfigurationBuilder()),
        new InstanceItemInfoProviders(new DatabaseItemInfoProvider("core", core, hashCalculator), new DatabaseItemInfoProvider("master", master, hashCalculator)),
        new InstanceItemDataProviders(core, master),
        new LocationContainer<ILocationProvider, ILocationProvider>(new ILocationProvider[] { location }, location),
        this.Db.Providers.CreateSecurityDataProvider(coreConnection),
        SitecoreVersion.Parse(version));
    }

    /// <summary>
    /// Runs the statement once per parameter set (once without parameters), in one transaction.
    /// </summary>
    private void Execute(string connectionString, string sql, params IDictionary<string, object>[] parameterSets)
    {
      using (var connection = new SQLiteConnection(connectionString))
      {
        connection.Open();
        using (var transaction = connection.BeginTransaction())
        {
          // With no parameter sets, DefaultIfEmpty supplies one empty dictionary, so a statement
          // such as CREATE TABLE still runs exactly once.
          foreach (var parameters in parameterSets.DefaultIfEmpty(new Dictionary<string, object>()))
          {
            // A new command for each set keeps the parameters of one set out of the next.
            using (var command = connection.CreateCommand())
            {
              command.CommandText = sql;
              foreach (var parameter in parameters)
              {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
              }

              // System.Data.SQLite runs every semicolon-separated statement in the text, which is
              // how one call creates both tables of a schema.
              command.ExecuteNonQuery();
            }
          }

          // The commit is reached only when every statement succeeded; if one throws, the
          // transaction is disposed without a commit and all rows of this call are rolled back.
          transaction.Commit();
        }
      }
    }
  }
}
