/*
 * Checks, after one shared end-to-end run, what each migration job left behind: the operations
 * population stored, the items, files, accounts and configuration written to the target, and the
 * summary with its report. The fixture builds EndToEndRun once for the class and hands it to every
 * test, so the tests only read its results. The constructor points the service locator at the
 * run's container before each test. Which cases are new, modified, deleted or equal follows from
 * the three instances SeedInstances writes, where the source is compared with the comparison
 * instance.
 */
namespace Sitecore.ExpressMigration.Tests.EndToEnd
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
  using Sitecore.ExpressMigration.Core.Migration;
  using Sitecore.ExpressMigration.Tests.Start;
  using Xunit;
  using static SeedInstances;

  /// <summary>
  /// The jobs the program runs, end to end on the SQL Server stand-in: population, then the migration of items, files,
  /// accounts and configuration, and the summary with its report.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class JobTests : IClassFixture<EndToEndRun>
  {
    private readonly EndToEndRun run;

    public JobTests(EndToEndRun run)
    {
      this.run = run;
      // The locator is static and shared, so it is set again for every test instance. The
      // collection attribute keeps this class from running alongside other classes that also set
      // it.
      ServiceLocator.Container = run.Locator;
    }

    [Fact]
    public void Population_StoresItemAndFileOperationsWithTheirModificationStates()
    {
      // Keys are rebuilt as ID so the dictionary can be indexed with the seed's ID constants.
      // ToDictionary would throw if population stored the same item twice for one database.
      var items = this.run.ItemOperations.Where(o => o.Database == "master").ToDictionary(o => new ID(o.ItemId), o => Tuple.Create(o.ModificationState, o.State));
      var files = this.run.FileOperations.ToDictionary(o => o.Path, o => Tuple.Create(o.ModificationState, o.State));

      // Of the master items, only the new one is left Unprocessed. The modified, deleted and equal
      // ones are stored as Ignored.
      Assert.Equal(Tuple.Create(ModificationState.New, OperationState.Unprocessed), items[NewId]);
      Assert.Equal(Tuple.Create(ModificationState.Modified, OperationState.Ignored), items[ModifiedId]);
      Assert.Equal(Tuple.Create(ModificationState.Deleted, OperationState.Ignored), items[DeletedId]);
      Assert.Equal(Tuple.Create(ModificationState.Equal, OperationState.Ignored), items[EqualId]);
      // The core database is compared on its own. Its root exists in all three instances and is
      // Equal, while the item added only to the source's core is New.
      var core = this.run.ItemOperations.Where(o => o.Database == "core").ToDictionary(o => new ID(o.ItemId), o => Tuple.Create(o.ModificationState, o.State));
      Assert.Equal(Tuple.Create(ModificationState.Equal, OperationState.Ignored), core[RootId]);
      Assert.Equal(Tuple.Create(ModificationState.New, OperationState.Unprocessed), core[CoreNewId]);
      // Files follow the same pattern as items. Paths are relative to the website folder, with
      // forward slashes as the seed wrote them.
      Assert.Equal(Tuple.Create(ModificationState.New, OperationState.Unprocessed), files["layouts/Home.aspx"]);
      Assert.Equal(Tuple.Create(ModificationState.Modified, OperationState.Ignored), files["css/site.css"]);
      Assert.Equal(Tuple.Create(ModificationState.Deleted, OperationState.Ignored), files["old.txt"]);
      Assert.Equal(Tuple.Create(ModificationState.Equal, OperationState.Ignored), files["img/logo.png"]);
    }

    [Fact]
    public void ItemMigration_WritesTheQueuedItemsToTheTarget()
    {
      // A null summary means the run did not reach its end, so the later checks would only report
      // follow-on errors.
      Assert.NotNull(this.run.Summary);
      var target = this.run.Providers.CreateItemDataProvider(this.run.Seed.Instances[Target].MasterConnectionString);

      var item = target.GetItemRecord(NewId);
      Assert.Equal("New", item.ItemDefinition.Name);
      // ParentId, the shared Title and version 2 of the versioned Text all come from the source's
      // record, so fields of each kind are shown to be copied.
      Assert.Equal(ContentId, item.ItemDefinition.ParentId);
      Assert.Equal("new", item.Fields.GetSharedField(TitleFieldId).Value);
      Assert.Equal("two", item.Fields.GetVersionedField(TextFieldId, "en", 2).Value);
      // The source wrote three chunks whose single byte equals the chunk index, so 0, 1, 2 shows
      // every chunk arrived, in order.
      Assert.Equal(new[] { 0, 1, 2 }, target.GetBlobChunksLazy(BlobId).Select(c => (int)c.Data[0]));
      Assert.Equal(new[] { "draft", "done" }, target.GetItemWorkflowHistory(NewId).Select(e => e.NewState));
      // The target was seeded with Title "before" and no Text. After the run it holds the source's
      // "after" and the versioned "text".
      var modified = target.GetItemRecord(ModifiedId).Fields;
      Assert.Equal("after", modified.GetSharedField(TitleFieldId).Value);
      Assert.Equal("text", modified.GetVersionedField(TextFieldId, "en", 1).Value);
      // The deleted item was in the comparison and the target but not in the source, so it is
      // removed. The equal item, seeded everywhere, stays.
      Assert.False(target.ItemExists(DeletedId));
      Assert.True(target.ItemExists(EqualId));
      Assert.Equal("Core new", this.run.Providers.CreateItemDataProvider(this.run.Seed.Instances[Target].CoreConnectionString).GetItemRecord(CoreNewId).ItemDefinition.Name);
      // No master operation may remain Queued once item migration has ended.
      Assert.Equal(0, ServiceLocator.ItemOperationsStorage.GetCount("master", OperationState.Queued));
    }

    [Fact]
    public void FileMigration_CopiesAndDeletesTheQueuedFiles()
    {
      Assert.NotNull(this.run.Summary);

      // The target never had Home.aspx or site.css, so both contents here come from the source.
      Assert.Equal("<%@ Page %>", File.ReadAllText(this.run.Seed.WebsiteFile(Target, "layouts/Home.aspx")));
      Assert.Equal("a { color: red }", File.ReadAllText(this.run.Seed.WebsiteFile(Target, "css/site.css")));
      // old.txt was in the comparison and the target but not in the source, so it is deleted.
      // logo.png was never in the target and, being equal, is not copied.
      Assert.False(File.Exists(this.run.Seed.WebsiteFile(Target, "old.txt")));
      Assert.False(File.Exists(this.run.Seed.WebsiteFile(Target, "img/logo.png")));
    }

    [Fact]
    public void SecurityMigration_AddsUpdatesAndDeletesAccountsByTheThreeWayRule()
    {
      Assert.NotNull(this.run.Summary);
      var target = this.run.Providers.CreateSecurityDataProvider(this.run.Seed.Instances[Target].CoreConnectionString);

      // Each instance was seeded with its own application id. The target must end with one
      // application, and every user and membership key must point at it, so copied rows carry the
      // target's id.
      var appId = target.GetApplications().Single().ApplicationId;
      Assert.All(target.GetUserKeys().Select(k => k.ApplicationId).Concat(target.GetMembershipKeys().Select(k => k.ApplicationId)), id => Assert.Equal(appId, id));
      var users = target.GetUsersLazy().ToDictionary(u => u.UserName, u => u.UserId);
      var roles = target.GetRoleKeys().ToDictionary(r => r.LoweredRoleName, r => r.RoleId);
      var emails = target.GetMembershipLazy().ToDictionary(m => m.UserId, m => m.Email);
      // Old existed in the comparison and the target but was removed from the source, so it is
      // gone. Newbie was added in the source and is copied.
      Assert.Equal(new[] { "sitecore\\Admin", "sitecore\\Editor", "sitecore\\Newbie" }, users.Keys.OrderBy(n => n));
      // Experience Explorer is new in the source but does not reach the target.
      Assert.Equal(new[] { "sitecore\\authors", "sitecore\\designers" }, roles.Keys.OrderBy(n => n));
      Assert.Equal("new.editor@example.com", emails[users["sitecore\\Editor"]]);
      Assert.Equal("new.newbie@example.com", emails[users["sitecore\\Newbie"]]);
      // There is one membership row per remaining user, and both copied users carry the source's
      // changed e-mail.
      Assert.Equal(3, emails.Count);
      // Each profile value starts with a four-letter FullName taken from the instance name and
      // ends with the portrait. Every profile must therefore hold the source's "sour" followed by
      // the new default portrait.
      Assert.Equal(new[] { "souroffice/16x16/default_user.png" }, target.GetProfilesLazy().Select(p => p.PropertyValuesString).Distinct());
      // Both lists are sorted by user id, so the comparison does not depend on the order in which
      // the provider returns rows.
      Assert.Equal(
        new[] { Tuple.Create(users["sitecore\\Editor"], roles["sitecore\\authors"]), Tuple.Create(users["sitecore\\Newbie"], roles["sitecore\\designers"]) }.OrderBy(t => t.Item1),
        target.GetUsersInRoles().Select(r => Tuple.Create(r.UserId, r.RoleId)).OrderBy(t => t.Item1));
      // The comparison's "Authors in Old Group" is gone from the source, so only the source's
      // nesting of Designers in Authors remains.
      Assert.Equal("sitecore\\Designers in sitecore\\Authors", string.Join(", ", target.GetRolesInRolesKeys().Select(k => k.MemberRoleName + " in " + k.TargetRoleName)));
    }

    [Fact]
    public void ConfigurationMigration_WritesPatchDiffAndNewFilesUnderTheTargetFolder()
    {
      Assert.NotNull(this.run.Summary);
      // Configuration output is written below the target's website folder, not into the target's
      // own App_Config.
      var folder = this.run.Seed.WebsiteFile(Target, "MigratedConfiguration/App_Config");

      var patch = new XmlDocument();
      patch.Load(Path.Combine(folder, "Include/Site.patch.config"));
      // Site.A is 1 in the comparison and 2 in the source, so the patch sets its value to 2
      // through a patch attribute element. local-name() matches that element without binding the
      // patch namespace in XPath.
      Assert.Equal("2", patch.SelectSingleNode("/configuration/sitecore/settings/setting[@name='Site.A']/*[local-name()='attribute' and @name='value']/@value")?.Value);
      // The source's Domains.config differs only in ensureAnonymousUser, which the interpolated
      // bool wrote as "True".
      Assert.Contains("ensureAnonymousUser=\"True\"", File.ReadAllText(Path.Combine(folder, "Security/Domains.diff.config")));
      // Custom.config exists only in the source, so it is written whole as a new file.
      Assert.Contains("name=\"Custom\"", File.ReadAllText(Path.Combine(folder, "Include/Custom.new.config")));
    }

    [Fact]
    public void MigrationSummary_IsDoneWithTheHtmlReportWritten()
    {
      // The assertion message joins each runner's status messages, so a failing job shows why it
      // failed.
      Assert.All(this.run.Runners, r => Assert.True(r.StatusTracker.FailedUnitCount == 0, r.Title + ": " + string.Join(Environment.NewLine, r.StatusTracker.Messages)));
      Assert.Equal(MigrationResult.Done, this.run.Summary.Result);

      var report = File.ReadAllText(this.run.Summary.ReportFilePath);
      // The report lands in a Reports folder under the test's base directory, with the
      // MigrationReport_ prefix.
      Assert.StartsWith(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "MigrationReport_"), this.run.Summary.ReportFilePath);
      Assert.Contains("<html", report, StringComparison.OrdinalIgnoreCase);
      // The source's website folder is unique to this run, so finding it shows the report holds
      // this migration's settings.
      Assert.Contains(this.run.Seed.Instances[Source].WebsiteFolder, report);
    }
  }
}
