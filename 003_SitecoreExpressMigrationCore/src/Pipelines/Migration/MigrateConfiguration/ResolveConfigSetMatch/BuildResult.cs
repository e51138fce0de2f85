/*
 * Packs the patch-generated, diff-generated and added file lists gathered in the args into the
 * ConfigurationSetMatch result.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch
{
    public class BuildResult : IPipelineProcessor<ResolveConfigSetMatchArgs>
    {
        public void Process(ResolveConfigSetMatchArgs args)
        {
            args.Result = new ConfigurationSetMatch(args.PatchGeneratedFiles, args.DiffGeneratedFiles, args.AddedFiles);
        }
    }
}
