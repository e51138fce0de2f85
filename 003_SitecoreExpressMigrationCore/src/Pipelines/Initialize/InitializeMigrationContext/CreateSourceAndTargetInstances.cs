using System;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext
{
  /// <summary>
  /// Runs the pipeline that builds an instance, once for the source and once for the target, and
  /// stores both on the args.
  /// </summary>
  [PipelineProcessor]
  public class CreateSourceAndTargetInstances : IPipelineProcessor<InitializeMigrationContextArgs>
  {
    [NotNull]
    private readonly IPipelineService pipelineService;

    public CreateSourceAndTargetInstances() : this(ServiceLocator.PipelineService)
    {
    }

    public CreateSourceAndTargetInstances([NotNull] IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.pipelineService = pipelineService;
    }

    public void Process([NotNull] InitializeMigrationContextArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));

      args.SourceInstance = this.CreateInstance(args.Migration.SourceInstanceInfo, "source");
      args.TargetInstance = this.CreateInstance(args.Migration.TargetInstanceInfo, "target");
    }

    private IInstance CreateInstance(InstanceInfo instanceInfo, string instanceName)
    {
      try
      {
        var initializeInstanceArgs = new InitializeInstanceArgs(instanceInfo);
        this.pipelineService.RunPipeline().Initialize.InitializeInstance(initializeInstanceArgs);

        Assert.IsNotNull(initializeInstanceArgs.Instance, "Instance should not be null.");

        return initializeInstanceArgs.Instance;
      }
      catch (Exception ex)
      {
        // As in CreateEtalonInstance, the cause is kept as the inner exception; the message names
        // the instance that failed.
        throw new InvalidOperationException($"Unable to initialize {instanceName} instance.", ex);
      }
    }
  }
}
