/*
 * Before the item is written, switches items that use one fixed map template ID to a different
 * template ID, leaving every other item unchanged.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using Data;
    using Diagnostics;

    public class HandlePathAnalyzer : VersionedProcessor<MigrateSingleItemArgs>
    {
        private static readonly ID SourceMapTemplateId = new ID("{8A8F2B67-F415-42FD-9E9E-4ED9CDEF3B2F}");
        private static readonly ID TargetMapTemplateId = new ID("{1A0C1FE0-7956-4020-981B-4CEA3C4F114A}");

        /// <summary>
        /// Does nothing for arguments already marked processed; otherwise the item record must be
        /// present.
        /// </summary>
        protected override void ProcessVersioned(MigrateSingleItemArgs args)
        {
            Assert.ArgumentNotNull(args, nameof(args));

            if (args.IsProcessed)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

            if (args.Item.ItemDefinition.TemplateId == SourceMapTemplateId)
            {
                args.Item.ItemDefinition.TemplateId = TargetMapTemplateId;
            }
        }
    }
}
