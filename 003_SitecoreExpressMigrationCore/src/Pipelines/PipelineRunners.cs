/*
 * A typed front for the string-named pipelines of the pipeline service. RunPipeline is the one
 * checked entry. It returns CorePipelines, whose properties hand out the Initialize, Migration and
 * Population group structs; other partial files can add more groups. Each group method only passes
 * its args to Run under a fixed "group.name". The args object is how a caller gets results back,
 * for example the Instance that CreateComparisonInstance reads after InitializeComparisonInstance.
 * Processors may call these runners themselves, which nests one pipeline run inside another, as
 * the initializeMigrationContext processors do.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateFiles;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateLocations;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem;
using Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
  /// <summary>
  /// Entry point for running the core pipelines through the pipeline service, used as
  /// pipelineService.RunPipeline().Population.PopulateItems(args). Each method names its pipeline
  /// as "group.name", the name under which the pipeline is configured.
  /// </summary>
  public static partial class PipelineRunners
  {
    public static CorePipelines RunPipeline([NotNull] this IPipelineService pipelineService)
    {
      // Only this entry checks the service; the structs it leads to do not.
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      return new CorePipelines(pipelineService);
    }

    /// <summary>
    /// The pipeline groups; like the groups, a struct that only wraps the service.
    /// </summary>
    public partial struct CorePipelines
    {
      /// <summary>
      /// The only state: every group is built from this same reference.
      /// </summary>
      private readonly IPipelineService pipelineService;

      public CorePipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      /// <summary>
      /// Each access builds a new, state-free wrapper, so the groups cost nothing to keep or
      /// rebuild.
      /// </summary>
      public InitializePipelines Initialize => new InitializePipelines(this.pipelineService);

      public MigrationPipelines Migration => new MigrationPipelines(this.pipelineService);

      public PopulationPipelines Population => new PopulationPipelines(this.pipelineService);
    }

    public struct InitializePipelines
    {
      private readonly IPipelineService pipelineService;

      public InitializePipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      public void InitializeComparisonInstance(InitializeComparisonInstanceArgs args)
      {
        // The name strings are not checked at compile time. A renamed configured pipeline must be
        // renamed here too.
        this.pipelineService.Run("initialize.initializeComparisonInstance", args);
      }

      public void InitializeEtalonInstance(InitializeEtalonInstanceArgs args)
      {
        this.pipelineService.Run("initialize.initializeEtalonInstance", args);
      }

      public void InitializeInstance(InitializeInstanceArgs args)
      {
        this.pipelineService.Run("initialize.initializeInstance", args);
      }

      public void InitializeMigrationContext(InitializeMigrationContextArgs args)
      {
        // Its processors start further pipelines, such as initializeInstance and
        // initializeComparisonInstance, through these same runners.
        this.pipelineService.Run("initialize.initializeMigrationContext", args);
      }
    }

    public struct MigrationPipelines
    {
      private readonly IPipelineService pipelineService;

      public MigrationPipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      public void MigrateFiles(MigrateFilesArgs args)
      {
        this.pipelineService.Run("migration.migrateFiles", args);
      }

      public void MigrateItems(MigrateItemsArgs args)
      {
        this.pipelineService.Run("migration.migrateItems", args);
      }

      public void MigrateSingleFile(MigrateSingleFileArgs args)
      {
        this.pipelineService.Run("migration.migrateSingleFile", args);
      }

      public void MigrateSingleItem(MigrateSingleItemArgs args)
      {
        this.pipelineService.Run("migration.migrateSingleItem", args);
      }

      /// <summary>
      /// Every T runs the same pipeline name; only the args type differs.
      /// </summary>
      public void ProcessSecurityEntities<T>(ProcessSecurityEntitiesArgs<T> args) where T : class
      {
        this.pipelineService.Run("migration.processSecurityEntities", args);
      }
    }

    public struct PopulationPipelines
    {
      private readonly IPipelineService pipelineService;

      public PopulationPipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      /// <summary>
      /// The population runners follow the same pattern: the args go in, and the processors write
      /// their results back into them.
      /// </summary>
      public void PopulateItems(PopulateItemsArgs args)
      {
        this.pipelineService.Run("population.populateItems", args);
      }

      public void PopulateLocations(PopulateLocationsArgs args)
      {
        this.pipelineService.Run("population.populateLocations", args);
      }

      public void PopulateSingleFile(PopulateSingleFileArgs args)
      {
        this.pipelineService.Run("population.populateSingleFile", args);
      }

      public void PopulateSingleItem(PopulateSingleItemArgs args)
      {
        this.pipelineService.Run("population.populateSingleItem", args);
      }

      public void PopulateSingleLocation(PopulateSingleLocationArgs args)
      {
        this.pipelineService.Run("population.populateSingleLocation", args);
      }
    }
  }
}
