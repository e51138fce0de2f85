/*
 * Pipeline step that creates the etalon metadata instance for a migration: it runs the
 * etalon-initialization pipeline for the source instance's version and stores the instance that
 * pipeline produces on the migration context args.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeMigrationContext
{
  using Core.Configuration;
  using Core.Data.Instance;
  using Core.Diagnostics;
  using Core.Pipelines;
  using Core.Pipelines.Initialize.InitializeEtalonInstance;
  using Core.Pipelines.Initialize.InitializeMigrationContext;
  using Core.Pipelines.PipelinesService;

  [PipelineProcessor]
  public class CreateEtalonMetadataInstance : IPipelineProcessor<InitializeMigrationContextArgs>
  {
    /// <summary> Field. Indicates pipeline service. </summary>
    [NotNull]
    protected readonly IPipelineService PipelineService;

    /// <summary>
    /// The parameterless constructor takes the pipeline service from ServiceLocator; the other
    /// overload lets a caller supply one.
    /// </summary>
    public CreateEtalonMetadataInstance() : this(ServiceLocator.PipelineService)
    {
    }

    public CreateEtalonMetadataInstance([NotNull] IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.PipelineService = pipelineService;
    }

    /// <summary> Processes pipeline step. </summary>
    public virtual void Process([NotNull] InitializeMigrationContextArgs args)
    {
      // Only the source version is passed in, and the nested pipeline is expected to set Instance
      // on these args.
      var initMetadataInstanceArgs = new InitializeEtalonInstanceArgs(new InstanceInfo { Version = args.Migration.SourceInstanceInfo.Version });
      var configRunner = MetadataPipelineRunners.RunMetadataPipeline(this.PipelineService);
      configRunner.InitializeEtalonMetadataInstance(initMetadataInstanceArgs);

      // Stops here if the nested pipeline set no instance, so EtalonInstance is never assigned
      // null.
      Assert.IsNotNull(initMetadataInstanceArgs.Instance, "Instance should not be null.");

      args.EtalonInstance = initMetadataInstanceArgs.Instance;
    }
  }
}
