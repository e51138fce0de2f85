/*
 * A pipeline step that runs the args' resolver over the original XML and stores what it returns as
 * the processed content.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigurationBreakingChanges
{
    public class ResolveBreakingChanges : IPipelineProcessor<ResolveConfigurationBreakingChangesArgs>
    {
        public virtual void Process(ResolveConfigurationBreakingChangesArgs args)
        {
            args.ProcessedContent = args.Resolver.DetectBreakingChanges(args.OriginalContent);
        }
    }
}
