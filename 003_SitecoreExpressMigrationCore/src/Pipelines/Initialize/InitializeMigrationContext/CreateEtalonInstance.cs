/*
 * Step in migration-context initialization that obtains the etalon instance by running the
 * separate InitializeEtalonInstance pipeline with the migration's etalon info. It then copies the
 * resulting instance onto the context args.
 */
using System;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext
{
  [PipelineProcessor]
  public class CreateEtalonInstance : IPipelineProcessor<InitializeMigrationContextArgs>
  {
    /// <summary>
    /// Resolves the pipeline service from the ServiceLocator; the second constructor lets a caller
    /// supply it directly.
    /// </summary>
    public CreateEtalonInstance() : this(ServiceLocator.PipelineService)
    {
    }

    public CreateEtalonInstance([NotNull] IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.pipelineService = pipelineService;
    }

    public void Process([NotNull] InitializeMigrationContextArgs args)
    {
      try
      {
        var createEtalonInstanceArgs = new InitializeEtalonInstanceArgs(args.Migration.EtalonInstanceInfo);
        PipelineRunners.RunPipeline(pipelineService).Initialize.InitializeEtalonInstance(createEtalonInstanceArgs);

        // The nested pipeline must set Instance; if it does not, the assertion fails inside the
        // try block and is reported like any other failure.
        Assert.IsNotNull(createEtalonInstanceArgs.Instance, "Instance should not be null.");

        args.EtalonInstance = createEtalonInstanceArgs.Instance;
      }
      catch (Exception ex)
      {
        // Any exception, including one from the nested pipeline, is rethrown as
        // InvalidOperationException with the cause kept as the inner exception.
        throw new InvalidOperationException("Unable to initialize Etalon instance.", ex);
      }
    }

    [NotNull]
    private readonly IPipelineService pipelineService;
  }
}
