/*
 * Processor of the initializeMigrationContext pipeline that runs the nested
 * initializeComparisonInstance pipeline and stores its instance on the args. It does nothing when
 * a comparison instance is already present or the migration does not use one. Any failure,
 * including a null result, comes out as one InvalidOperationException carrying the cause.
 * CreateMigrationContext later requires ComparisonInstance to be set.
 */
using System;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext
{
  /// <summary>
  /// Builds the comparison instance from the installation the user named, when the migration is
  /// set to use one; otherwise another processor supplies it.
  /// </summary>
  [PipelineProcessor]
  public class CreateComparisonInstance : IPipelineProcessor<InitializeMigrationContextArgs>
  {
    [NotNull]
    private readonly IPipelineService pipelineService;

    /// <summary>
    /// The parameterless constructor takes the service from ServiceLocator; the other one allows
    /// injection.
    /// </summary>
    public CreateComparisonInstance() : this(ServiceLocator.PipelineService)
    {
    }

    public CreateComparisonInstance([NotNull] IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.pipelineService = pipelineService;
    }

    public void Process([NotNull] InitializeMigrationContextArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));

      // Skipping keeps an instance set earlier and avoids building one the migration does not use.
      if (args.ComparisonInstance != null || !args.Migration.UseComparisonInstance)
      {
        return;
      }

      try
      {
        var comparisonArgs = new InitializeComparisonInstanceArgs(args.Migration.ComparisonInstanceInfo);
        this.pipelineService.RunPipeline().Initialize.InitializeComparisonInstance(comparisonArgs);

        // The check is inside the try, so a missing instance is wrapped like any other failure.
        Assert.IsNotNull(comparisonArgs.Instance, "Instance should not be null.");

        args.ComparisonInstance = comparisonArgs.Instance;
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException("Unable to initialize comparison instance.", ex);
      }
    }
  }
}
