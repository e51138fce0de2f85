namespace Sitecore.ExpressMigration.Tests.Start
{
  using System;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext;
  using Xunit;

  /// <summary>
  /// The processors that build the migration context: when the comparison instance is built, and what the context
  /// needs.
  /// </summary>
  public class InitializeMigrationContextTests
  {
    [Fact]
    public void CreateComparisonInstance_RunsItsPipelineOnlyWhenTheMigrationUsesAComparisonInstance()
    {
      var pipelines = new RecordingPipelineService();
      var processor = new CreateComparisonInstance(pipelines);

      processor.Process(new InitializeMigrationContextArgs(new Migration { UseComparisonInstance = false }));
      Assert.Empty(pipelines.Names);

      // The pipeline runs, but sets no instance here.
      var exception = Assert.Throws<InvalidOperationException>(() => processor.Process(new InitializeMigrationContextArgs(new Migration { UseComparisonInstance = true })));
      Assert.Equal(new[] { "initialize.initializeComparisonInstance" }, pipelines.Names);
      Assert.Equal("Unable to initialize comparison instance.", exception.Message);
    }

    [Fact]
    public void CreateMigrationContext_WithoutAComparisonInstance_Fails()
    {
      // With no comparison instance named and no other processor to supply one.
      var exception = Assert.ThrowsAny<Exception>(() => new CreateMigrationContext().Process(new InitializeMigrationContextArgs(new Migration())));

      Assert.Contains("ComparisonInstance", exception.Message);
    }
  }
}
