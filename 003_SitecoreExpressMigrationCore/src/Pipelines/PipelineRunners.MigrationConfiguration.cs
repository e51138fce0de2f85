/*
 * Adds the configuration migration group to the CorePipelines entry point through the other half
 * of the partial struct. Each method runs one pipeline by its configured name and hands over the
 * args, which the processors fill in. Use looks like
 * pipelineService.RunPipeline().MigrationConfiguration.CompareConfigurationFiles(args).
 */
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.CompareConfigurationFiles;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
  /// <summary>
  /// The configuration migration group; it builds together with the MigrateConfiguration folder.
  /// </summary>
  public static partial class PipelineRunners
  {
    public partial struct CorePipelines
    {
      /// <summary>
      /// A new struct on each access. It holds only the service reference, so nothing is shared
      /// between calls.
      /// </summary>
      public MigrationConfigurationPipelines MigrationConfiguration => new MigrationConfigurationPipelines(this.pipelineService);
    }

    /// <summary>
    /// A default instance has a null service, so its methods throw NullReferenceException. Get it
    /// through RunPipeline, which checks the service.
    /// </summary>
    public struct MigrationConfigurationPipelines
    {
      private readonly IPipelineService pipelineService;

      public MigrationConfigurationPipelines(IPipelineService pipelineService)
      {
        this.pipelineService = pipelineService;
      }

      public void CompareConfigurationFiles(CompareConfigurationFilesArgs args)
      {
        this.pipelineService.Run("migrationConfiguration.compareConfigurationFiles", args);
      }

      public void MigrateSingleConfigurationFile(MigrateSingleConfigurationFileArgs args)
      {
        this.pipelineService.Run("migrationConfiguration.migrateSingleConfigurationFile", args);
      }

      /// <summary>
      /// The method name and the pipeline name differ. Only the string has to match the
      /// configuration.
      /// </summary>
      public void ResolveConfigurationSetMatch(ResolveConfigSetMatchArgs args)
      {
        this.pipelineService.Run("migrationConfiguration.resolveConfigSetMatch", args);
      }

      public void ResolveInstanceConfigurationSet(ResolveInstanceConfigurationSetArgs args)
      {
        this.pipelineService.Run("migrationConfiguration.resolveInstanceConfigurationSet", args);
      }

      /// <summary>
      /// The method is named RunConfigurationFilesMigration, but it runs the
      /// "migrateConfigurationFiles" pipeline.
      /// </summary>
      public void RunConfigurationFilesMigration(MigrateConfigurationFilesArgs args)
      {
        this.pipelineService.Run("migrationConfiguration.migrateConfigurationFiles", args);
      }
    }
  }
}
