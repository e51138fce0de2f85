/*
 * Checks the web-forms plugin rules on a WffmSites fixture without building the program's object
 * graph. One fact resumes the forms copy from a stored status. Another picks a null strategy when
 * the module version keeps no forms database and checks that an unknown version is refused. A
 * third matches module dictionary entries by name and marks the module root volatile during
 * population, and the last moves list parameters into localized parameters during item migration.
 * EnabledState builds the in-memory plugin state most facts use, and Entry builds a dictionary
 * entry item under a given parent.
 */
namespace Sitecore.ExpressMigration.Tests.Wffm
{
  using System;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.Plugin;
  using Sitecore.ExpressMigration.Core.Plugin.Persistence;
  using Sitecore.ExpressMigration.Wffm;
  using Sitecore.ExpressMigration.Wffm.Database;
  using Sitecore.ExpressMigration.Wffm.Extensions;
  using Sitecore.ExpressMigration.Wffm.Strategy;
  using Sitecore.ExpressMigration.Wffm.Versioning;
  using Xunit;
  using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class WffmRulesTests
  {
    /// <summary>
    /// Field and item ids the plugin's rules look at; the tests use them exactly as given.
    /// </summary>
    private static readonly ID ParametersFieldId = new ID("{358E7AA0-E3E6-4EF6-92DF-EC1301737B50}");
    private static readonly ID LocalizedParametersFieldId = new ID("{26CDC7C2-5307-4591-A7F9-5C034A05630A}");
    private static readonly ID FieldLinkFieldId = new ID("{35C76A0B-B630-458C-AECC-1D62C50D24FC}");
    private static readonly ID RevisionFieldId = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");
    private static readonly ID RenderingsId = new ID("{32566F0E-7686-45F1-A12F-D7260BD78BC3}");

    [Fact]
    public void FormDataCopy_ResumesAtTheStoredStatus_AndClearsTheTargetTableBeforeItsFirstBatch()
    {
      using (var sites = new WffmSites())
      {
        var formId = Guid.NewGuid();
        sites.CreateSourceFormsDatabase(new[] { formId }, new[] { (formId, "Name", "a &lt; b") });
        var target = sites.TargetForms();
        // Rows already in the target before the copy: a FormData row the resumed run should leave
        // alone, and a FieldData row it should clear.
        target.Execute("INSERT INTO [FormData] ([Id], [Data]) VALUES (@id, 'kept')", new { id = Guid.NewGuid() });
        target.Execute("INSERT INTO [FieldData] ([Id], [Value]) VALUES (@id, 'stale')", new { id = Guid.NewGuid() });
        var state = EnabledState(WffmSites.SourceModuleVersion);
        // With form rows already marked migrated, the run should skip FormData, so the source form
        // is not added and only the kept row remains, and then clear FieldData and copy the field
        // rows.
        state.SetFormDataMigrationStatus(FormDataMigrationStatus.FormRowsMigrated);

        new StrategyFactory(sites.CreateFormDataProviderFactory(), new WffmVersionInfoRepository()).CreateFormDataMigrationStrategy(sites.Context, state).MigrateAllFormsData();

        Assert.Equal(new[] { "kept" }, target.Query<string>("SELECT [Data] FROM [FormData]", null));
        // The stored value was entity-encoded in the source and arrives decoded in the target.
        Assert.Equal(new[] { "a < b" }, target.Query<string>("SELECT [Value] FROM [FieldData]", null));
        Assert.Equal(FormDataMigrationStatus.Done, state.GetFormDataMigrationStatus());
      }
    }

    [Fact]
    public void FormDataCopy_IsSkippedWhenAModuleVersionKeepsNoFormsDatabase_AndUnknownVersionsAreRefused()
    {
      using (var sites = new WffmSites())
      {
        var versions = new WffmVersionInfoRepository();
        // The real provider factory would refuse this state: it names no forms databases.
        var factory = new StrategyFactory(new FormDataProviderFactory(new UnusedRunnerFactory(), new UnusedBulkInsertFactory(), new SqLiteConnectionStringTuner(), sites.Db.Connections), versions);
        // An in-memory state that is not enabled and names no connection strings; the strategy
        // factory is expected to return the null strategy before the throwing factories are ever
        // used.
        var state = new InMemoryPluginPersistentState(WffmPluginConstants.Key, Migration.CreateEmptyEntity())
                    {
                      SourceVersion = SitecoreVersion.Parse("8.0 rev. 141217"),
                      TargetVersion = WffmSites.TargetModuleVersion
                    };

        Assert.IsType<NullFormDataMigrationStrategy>(factory.CreateFormDataMigrationStrategy(sites.Context, state));
        // A module version missing from the repository throws instead of returning null.
        Assert.Throws<InvalidOperationException>(() => versions.FindWffmVersionInfo(SitecoreVersion.Parse("2.3 rev. 1")));
      }
    }

    /// <summary>
    /// A new module dictionary entry that the clean instance has by name becomes Equal or a volatile Modified; a
    /// module dictionary entry the source deleted is kept out; a new module root under the renderings is volatile.
    /// </summary>
    [Fact]
    public void Population_MatchesModuleDictionaryEntriesByName_AndMarksTheModuleRootVolatile()
    {
      using (var sites = new WffmSites())
      {
        var dictionary = ID.NewId();
        // A core database for the clean comparison instance, created through the sites' provider
        // factory from this connection string.
        var comparisonCore = sites.Db.Providers.CreateItemDataProvider("Data Source=(local);Initial Catalog=wffm_comparison_core;Integrated Security=True");
        // Both core trees get the same Dictionary parent so the entries below it can be matched by
        // name.
        foreach (var core in new[] { comparisonCore, sites.Source.ItemDataProviders.Core })
        {
          core.RewriteItem(WffmSites.Item(dictionary, WffmSites.RootId, ID.NewId(), "Dictionary"));
        }

        // Entry gives every item a new id, so the source and comparison copies of an entry share
        // only their name and phrase, and matching must go by name.
        var same = Entry(dictionary, "WFM Submit", "Submit");
        var changed = Entry(dictionary, "WFM Reset", "Reset");
        var deleted = Entry(dictionary, "WFM Old", "Old");
        comparisonCore.RewriteItem(Entry(dictionary, "WFM Submit", "Submit"));
        comparisonCore.RewriteItem(Entry(dictionary, "WFM Reset", "Clear"));
        // This entry exists only in the comparison tree, which is how the source deleting it is
        // represented.
        comparisonCore.RewriteItem(deleted);
        sites.Source.ItemDataProviders.Core.RewriteItem(same);
        sites.Source.ItemDataProviders.Core.RewriteItem(changed);

        // The module root sits under the Renderings item, which is written first so the root has
        // its parent in the source master.
        var moduleRoot = WffmSites.Item(ID.NewId(), RenderingsId, ID.NewId(), "Web Forms for Marketers");
        sites.Source.ItemDataProviders.Master.RewriteItem(WffmSites.Item(RenderingsId, WffmSites.RootId, ID.NewId(), "Renderings"));
        sites.Source.ItemDataProviders.Master.RewriteItem(moduleRoot);

        // The worker is created for the fixture's source module version with the plugin enabled.
        var worker = sites.CreatePlugin().CreatePopulationWorker(sites.Context, EnabledState(WffmSites.SourceModuleVersion));
        var sameOperation = WffmSites.Operation("core", same, ModificationState.New);
        var changedOperation = WffmSites.Operation("core", changed, ModificationState.New);
        var moduleRootOperation = WffmSites.Operation("master", moduleRoot, ModificationState.New);

        Assert.Equal(OperationPopulationResult.Include, worker.OnItemPopulating(sameOperation, null, same.ItemDefinition));
        Assert.Equal(OperationPopulationResult.Include, worker.OnItemPopulating(changedOperation, null, changed.ItemDefinition));
        // A deleted operation carries the old definition and a null new one; the rule keeps it out
        // of the migration.
        Assert.Equal(OperationPopulationResult.Exclude, worker.OnItemPopulating(WffmSites.Operation("core", deleted, ModificationState.Deleted), deleted.ItemDefinition, null));
        Assert.Equal(OperationPopulationResult.Include, worker.OnItemPopulating(moduleRootOperation, null, moduleRoot.ItemDefinition));

        // The entry whose phrase matches the clean instance becomes Equal and not volatile; the
        // one whose phrase differs becomes a volatile Modified; both stay Unprocessed.
        Assert.Equal((ModificationState.Equal, OperationState.Unprocessed, false), (sameOperation.ModificationState, sameOperation.State, sameOperation.IsVolatile));
        Assert.Equal((ModificationState.Modified, OperationState.Unprocessed, true), (changedOperation.ModificationState, changedOperation.State, changedOperation.IsVolatile));
        Assert.True(moduleRootOperation.IsVolatile);
      }
    }

    /// <summary>
    /// A list field's items and selected value move from the shared parameters into the localized parameters of each
    /// language that has a revision, as unversioned fields the target keeps.
    /// </summary>
    [Fact]
    public void Migration_MovesListItemsIntoTheLocalizedParametersOfEachLanguage()
    {
      using (var sites = new WffmSites())
      {
        // The shared parameters hold list items, a selected value and a width, and revisions in
        // two languages give the item version 1 in en and de.
        var item = WffmSites.Item(
          ID.NewId(),
          WffmSites.RootId,
          ID.NewId(),
          "Colour",
          WffmSites.Field(FieldLinkFieldId, "{CDD533E2-918A-4BE3-A12F-83A8580363F7}"),
          WffmSites.Field(ParametersFieldId, "<Items><item>red & blue</item></Items><SelectedValue>red</SelectedValue><Width>3</Width>"),
          WffmSites.Field(RevisionFieldId, "r1", "en", 1),
          WffmSites.Field(RevisionFieldId, "r2", "de", 1));
        var worker = sites.CreatePlugin().CreateMigrationWorker(sites.Context, EnabledState(WffmSites.SourceModuleVersion));

        // OnItemMigrating changes the item in place, and writing it into the target master lets
        // the test read back what the target keeps.
        worker.OnItemMigrating(WffmSites.Operation("master", item, ModificationState.New), item);
        sites.Target.ItemDataProviders.Master.RewriteItem(item);

        var migrated = sites.Target.ItemDataProviders.Master.GetItemRecord(item.ItemDefinition.ItemId);
        // Only the width stays in the shared parameters after the list data moves out.
        Assert.Equal("<Width>3</Width>", migrated.Fields.GetSharedField(ParametersFieldId).Value);
        foreach (var language in new[] { "en", "de" })
        {
          // Each language with a revision gets the list data, and the ampersand is entity-encoded
          // once it becomes XML in the localized parameters.
          Assert.Equal("<Items><item>red &amp; blue</item></Items><SelectedValue>red</SelectedValue>", migrated.Fields.GetUnversionedField(LocalizedParametersFieldId, language).Value);
        }
      }
    }

    /// <summary>
    /// Builds a dictionary entry with a new id under the given parent, with the phrase in a fixed
    /// field.
    /// </summary>
    private static Sitecore.ExpressMigration.Core.Data.Items.ItemRecord Entry(ID parent, string name, string phrase)
    {
      return WffmSites.Item(ID.NewId(), parent, WffmSites.DictionaryEntryTemplateId, name, WffmSites.Field(new ID("{2BA3454A-9A9C-4CDF-A9F8-107FD484EB6E}"), phrase));
    }

    /// <summary>
    /// Enabled, Sqlite-sourced plugin state holding the fixture's forms connection strings and
    /// target module version, for the given source module version.
    /// </summary>
    private static IPluginPersistentStateEx EnabledState(SitecoreVersion sourceVersion)
    {
      var state = new InMemoryPluginPersistentState(WffmPluginConstants.Key, Migration.CreateEmptyEntity())
                  {
                    IsMigrationEnabled = true,
                    SourceVersion = sourceVersion,
                    TargetVersion = WffmSites.TargetModuleVersion
                  };
      state.SetSourceDatabaseType(DatabaseType.Sqlite);
      state.SetSourceConnectionString(WffmSites.SourceFormsConnectionString);
      state.SetTargetConnectionString(WffmSites.TargetFormsConnectionString);
      return state;
    }
  }
}
