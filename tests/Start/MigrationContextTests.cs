/*
 * Checks that MigrationContextBuilder turns a stored Migration record into source, target and
 * comparison instances built from temporary instance folders, without opening a database. The
 * constructor writes a custom setting and a layout file into the source and the same layout into
 * the comparison only. It then points the migration at the three folders with their versions and
 * starts the program, so the static service locator is set before any build. Dispose removes the
 * program and instance folders. The facts check versions, configuration, item providers and file
 * locations, and that a broken source folder yields an error naming the source.
 */
namespace Sitecore.ExpressMigration.Tests.Start
{
  using System;
  using System.IO;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Migration.Context;
  using Xunit;

  /// <summary>
  /// The job "build the migration context" from the stored migration, through initialize.initializeMigrationContext.
  /// No database is opened to build it.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class MigrationContextTests : IDisposable
  {
    /// <summary>
    /// xUnit builds a new instance of the class for each fact, so each test gets fresh temporary
    /// folders and a fresh migration record.
    /// </summary>
    private readonly ProgramFolder program = new ProgramFolder();

    private readonly InstanceFolder source = new InstanceFolder("source");

    private readonly InstanceFolder target = new InstanceFolder("target");

    private readonly InstanceFolder comparison = new InstanceFolder("comparison");

    private readonly Migration migration = new Migration();

    public MigrationContextTests()
    {
      this.source.WriteFile(
        "App_Config/Include/Custom.config",
        "<configuration " + InstanceFolder.Namespaces + "><sitecore><settings><setting name=\"Custom\" value=\"1\" /></settings></sitecore></configuration>");
      this.source.WriteFile("layouts/page.aspx", "page");
      this.comparison.WriteFile("layouts/page.aspx", "page");

      this.migration.SourceInstanceInfo = this.source.CreateInstanceInfo("8.1 rev. 0");
      this.migration.TargetInstanceInfo = this.target.CreateInstanceInfo("8.2 rev. 160729");
      this.migration.ComparisonInstanceInfo = this.comparison.CreateInstanceInfo("8.1 rev. 0");
      // The first test reads context.Comparison, which relies on this record naming a comparison
      // instance and enabling its use.
      this.migration.UseComparisonInstance = true;

      // Start runs last because it builds the factory and sets the static ServiceLocator.Container
      // that the builder calls in both facts rely on.
      this.program.Start();
    }

    public void Dispose()
    {
      this.program.Dispose();
      this.source.Dispose();
      this.target.Dispose();
      this.comparison.Dispose();
    }

    [Fact]
    public void BuildMigrationContext_BuildsTheSourceTargetAndComparisonInstances()
    {
      var context = new MigrationContextBuilder().BuildMigrationContext(this.migration);

      Assert.IsType<InstanceVersion>(context.Source.Version);
      Assert.Equal("8.1 rev. 0", context.Source.Version.ToString());
      Assert.Equal("8.2 rev. 160729", context.Target.Version.ToString());
      Assert.Equal("1", context.Source.Configuration.GetSetting("Custom", true));
      // Custom.config was written only into the source folder, so the target's configuration has
      // no such setting and returns null.
      Assert.Null(context.Target.Configuration.GetSetting("Custom", false));
      Assert.Equal("core", context.Source.ItemInfoProviders.Core.DatabaseName);
      Assert.Equal("master", context.Comparison.ItemInfoProviders.Master.DatabaseName);

      // The website folder is the default location; the data folder is the one the instance's DataFolder names.
      Assert.Equal(new[] { "website", "data" }, context.Source.Locations.Providers.Select(location => location.Key));
      Assert.Equal(Path.Combine(this.source.Folder, "App_Data"), context.Source.Locations.GetLocation("data").RootFolder.TrimEnd('/'));
      Assert.Equal("config", context.Comparison.Locations.Configuration.Key);
      // layouts/page.aspx was written into the source and comparison folders only, so the
      // comparison finds it and the target does not.
      Assert.True(context.Comparison.Locations.Default.FileExists("layouts/page.aspx"));
      Assert.False(context.Target.Locations.Default.FileExists("layouts/page.aspx"));
    }

    [Fact]
    public void BuildMigrationContext_WithABrokenSourceFolder_NamesTheSourceInstance()
    {
      // Deleting web.config breaks only the source folder; the asserts expect the outer exception
      // to name the source and its inner exception to mention the missing file.
      File.Delete(Path.Combine(this.source.Folder, "web.config"));

      var exception = Assert.Throws<InvalidOperationException>(() => new MigrationContextBuilder().BuildMigrationContext(this.migration));

      Assert.Equal("Unable to initialize source instance.", exception.Message);
      Assert.Contains("web.config", exception.InnerException.ToString());
    }
  }
}
