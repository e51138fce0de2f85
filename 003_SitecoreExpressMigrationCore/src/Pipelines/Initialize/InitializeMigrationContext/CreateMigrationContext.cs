using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext
{
  /// <summary>
  /// Last step of the pipeline: joins the instances built by the earlier processors into the
  /// migration context.
  /// </summary>
  [PipelineProcessor]
  public class CreateMigrationContext : IPipelineProcessor<InitializeMigrationContextArgs>
  {
    public void Process([NotNull] InitializeMigrationContextArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));
      Assert.PipelineArgsMemberIsNotNull(args.ComparisonInstance, nameof(args.ComparisonInstance));
      Assert.PipelineArgsMemberIsNotNull(args.SourceInstance, nameof(args.SourceInstance));
      Assert.PipelineArgsMemberIsNotNull(args.TargetInstance, nameof(args.TargetInstance));

      args.MigrationContext = new MigrationContext(args.ComparisonInstance, args.SourceInstance, args.TargetInstance);
    }
  }
}
