/*
 * Runs the web-forms job end to end through the program's object graph. The program folder gets
 * the SqlServerStandIn.config include and another include that points its database folder at the
 * test sites' databases and replaces the plugin manager with one fed by WffmPluginRepository. The
 * test stores the plugin's enabled state, versions and connection strings, then seeds 1500 source
 * forms and two items. It runs the pre-migration runner, the single-item migration pipeline and
 * the post-migration runner in that order, and then appends the report. The asserts check the
 * rewritten form fields in the target, the copied form and field rows, the stored Done status and
 * the report entry.
 */
namespace Sitecore.ExpressMigration.Tests.Wffm
{
  using System;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Migration.Disabler;
  using Sitecore.ExpressMigration.Core.Migration.Runners;
  using Sitecore.ExpressMigration.Core.Migration.Runners.Plugins;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Core.Plugin.Persistence;
  using Sitecore.ExpressMigration.Tests.Start;
  using Sitecore.ExpressMigration.Wffm;
  using Sitecore.ExpressMigration.Wffm.Database;
  using Sitecore.ExpressMigration.Wffm.Extensions;
  using Sitecore.ExpressMigration.Wffm.Strategy;
  using Xunit;

  [Collection(ServiceLocatorCollection.Name)]
  public class WffmJobTests
  {
    /// <summary>
    /// The save action id the form's save actions field is expected to lose during migration, while
    /// the other action ids stay in place.
    /// </summary>
    private const string SaveToDatabaseAction = "{F03608CC-559B-451E-BC5B-6A7ADFF32C94}";

    /// <summary>
    /// The job "migrate web-forms data", in the program's object graph: the plugin, enabled with module versions and
    /// its forms databases in the migration record, fixes a form item migrated through migration.migrateSingleItem,
    /// and the post-migration step copies the submitted forms and fields in batches, records its status and reports
    /// it.
    /// </summary>
    [Fact]
    public void MigratesWebFormsDataFromSqliteSourceToSqlServerTarget()
    {
      using (var sites = new WffmSites())
      using (var program = new ProgramFolder())
      {
        // The program on the SQL Server stand-in, over the folder of the sites' databases; its plugin manager gets the
        // plugin made by the plugin's own wiring.
        program.AddIncludeFromOutput("SqlServerStandIn.config");
        // The include sets the database folder setting to the sites' folder and swaps
        // pluginManager for a PluginManager whose four parameters are a WffmPluginRepository, a
        // state factory and two objects taken from the service locator.
        program.AddInclude(
          "zzz.Wffm.config",
          "<configuration xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\"><sitecore>" +
          "<settings><setting name=\"SqlServerStandIn.DatabaseFolder\" set:value=\"" + sites.Db.Folder + "\" /></settings>" +
          "<pluginManager patch:instead=\"pluginManager\" type=\"" + typeof(PluginManager).AssemblyQualifiedName + "\" singleInstance=\"true\">" +
          "<param type=\"" + typeof(WffmPluginRepository).AssemblyQualifiedName + "\" />" +
          "<param type=\"" + typeof(PluginPersistentStateFactory).AssemblyQualifiedName + "\" />" +
          "<param ref=\"serviceLocator/MigrationStorage\" /><param ref=\"serviceLocator/LocalizationService\" />" +
          "</pluginManager></sitecore></configuration>");
        // Start must follow both AddInclude calls, because it builds the factory from the files in
        // the program folder at that moment.
        var factory = program.Start();
        var manager = factory.CreateObject<IPluginManager>("pluginManager");
        // Single also asserts that exactly one plugin was loaded, the one WffmPluginRepository
        // returns.
        var plugin = manager.AllPlugins.Single();
        Assert.Contains(sites.Source.Version, factory.CreateObject<IInstanceVersionsService>("instances/versionsService").GetSupportedSourceVersions());
        Assert.True(plugin.IsModuleInstalled(sites.Source, WffmSites.SourceModuleVersion));

        // What the wizard's basic and module parameter steps save.
        var state = new PluginPersistentStateFactory().CreateStorageBased(WffmPluginConstants.Key);
        state.IsMigrationEnabled = true;
        state.SourceVersion = plugin.GetSupportedSourceVersions(sites.Source.Version).Single();
        state.TargetVersion = plugin.GetSupportedTargetVersion(sites.Target.Version).Single();
        state.SetSourceDatabaseType(DatabaseType.Sqlite);
        state.SetSourceConnectionString(WffmSites.SourceFormsConnectionString);
        state.SetTargetConnectionString(WffmSites.TargetFormsConnectionString);

        // 1500 new form ids; only the first and the last get a field row, and the first value is
        // stored entity-encoded while the target is expected to hold it decoded.
        var formIds = Enumerable.Range(0, 1500).Select(i => Guid.NewGuid()).ToList();
        sites.CreateSourceFormsDatabase(formIds, new[] { (formIds[0], "Name", "Tom &amp; Jerry"), (formIds[1499], "Email", "tom@example.com") });

        var eventId = ID.NewId();
        var formId = ID.NewId();
        var master = sites.Source.ItemDataProviders.Master;
        // An event item named Form Submit whose id the form's tracking field should gain; the
        // Unknown event has no such item and is expected to be removed.
        master.RewriteItem(WffmSites.Item(eventId, WffmSites.RootId, ID.NewId(), "Form Submit", WffmSites.Field(WffmSites.EventNameFieldId, "Form Submit")));
        var form = WffmSites.Item(
          formId,
          WffmSites.RootId,
          WffmSites.FormTemplateId,
          "Contact",
          WffmSites.Field(WffmSites.TrackingFieldId, "<tracking><event name=\"Form Submit\" /><event name=\"Unknown\" /></tracking>"),
          WffmSites.Field(WffmSites.SaveActionsFieldId, $"<li><g id=\"{{A}}\"><li id=\"{SaveToDatabaseAction}\" /><li id=\"{{B}}\" /></g></li>"));
        master.RewriteItem(form);

        // The pre-migration runner must run before the item migration, and the post-migration
        // runner after it; each gets its own status writer.
        var preStatus = Run(new PluginPreMigrationRunnerFactory(manager), sites);
        var args = sites.CreateMigrateSingleItemArgs(WffmSites.Operation("master", form, ModificationState.New), ServiceLocator.ItemOperationsStorage, ServiceLocator.FileOperationsStorage);
        // Runs the single-item migration pipeline through the service locator's pipeline service,
        // so the plugin's item rules apply to the form.
        ServiceLocator.PipelineService.RunPipeline().Migration.MigrateSingleItem(args);
        var postStatus = Run(new PluginPostMigrationRunnerFactory(manager), sites);
        var report = new RecordingReport();
        manager.OnAppendMigrationReport(report);

        Assert.Equal(1ul, preStatus.Processed);
        Assert.True(args.IsProcessed);
        var migrated = sites.Target.ItemDataProviders.Master.GetItemRecord(formId);
        Assert.Equal($"<tracking><event name=\"Form Submit\" id=\"{eventId}\" /></tracking>", migrated.Fields.GetSharedField(WffmSites.TrackingFieldId).Value);
        Assert.Equal("<li><g id=\"{A}\"><li id=\"{B}\" /></g></li>", migrated.Fields.GetSharedField(WffmSites.SaveActionsFieldId).Value);

        Assert.Empty(postStatus.Failures);
        Assert.Equal(1ul, postStatus.Processed);
        var forms = sites.TargetForms().Query<FormDataRow>("SELECT [Id], [FormItemId], [InteractionId], [ContactId], [Timestamp], [Data] FROM [FormData]", null);
        // Both sides are sorted, so the check ignores the order in which the target returns its
        // rows.
        Assert.Equal(formIds.OrderBy(id => id), forms.Select(f => f.Id).OrderBy(id => id));
        Assert.All(forms, f => Assert.Equal(f.Id, f.InteractionId));
        // Sorting field names descending puts Name before Email, so fields[0] is the row for
        // formIds[0].
        var fields = sites.TargetForms().Query<FieldDataRow>("SELECT [Id], [FormId], [FieldItemId], [FieldName], [Value], [Data] FROM [FieldData] ORDER BY [FieldName] DESC", null);
        Assert.Equal(new[] { "Tom & Jerry", "tom@example.com" }, fields.Select(f => f.Value));
        Assert.Equal(formIds[0], fields[0].FormId);
        Assert.NotEqual(Guid.Empty, fields[0].FieldItemId);

        // A new state object reads the status back from storage, showing that the post-migration
        // step persisted Done.
        Assert.Equal(FormDataMigrationStatus.Done, new PluginPersistentStateFactory().CreateStorageBased(WffmPluginConstants.Key).GetFormDataMigrationStatus());
        Assert.Equal("Done", report.Sections[WffmPluginConstants.Title].Data["Report_FormDataMigrationStatus"]);
      }
    }

    private static RecordingStatusWriter Run(IMigrationRunnerFactory factory, WffmSites sites)
    {
      var status = new RecordingStatusWriter();
      var runner = factory.CreateMigrationRunner(sites.Context);
      // Initialize must come before Run; the runner's persistent state is keyed by runner.Key, and
      // both it and the disabler are backed by the program's migration storage.
      runner.Initialize(status, new MigrationRunnerPersistentState(runner.Key, ServiceLocator.MigrationStorage), new StorageBasedMigrationDisabler(ServiceLocator.MigrationStorage));
      runner.Run();
      return status;
    }
  }
}
