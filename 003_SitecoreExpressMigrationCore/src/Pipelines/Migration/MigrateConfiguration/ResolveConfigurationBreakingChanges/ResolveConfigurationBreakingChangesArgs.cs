/*
 * Carries the data for the breaking-changes step. The resolver and the original document are set
 * at construction and must not be null, while ProcessedContent stays unset until a processor such
 * as ResolveBreakingChanges assigns it.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges;
using Sitecore.ExpressMigration.Core.Pipelines;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigurationBreakingChanges
{
    public class ResolveConfigurationBreakingChangesArgs : PipelineArgs
    {
        public ResolveConfigurationBreakingChangesArgs([NotNull]IConfigurationBreakingChangesResolver resolver, [NotNull]XmlDocument originalContent)
        {
            Assert.ArgumentNotNull(resolver, nameof(resolver));
            Assert.ArgumentNotNull(originalContent, nameof(originalContent));

            Resolver = resolver;
            OriginalContent = originalContent;
        }

        public XmlDocument OriginalContent { get; }

        /// <summary>
        /// Stays null until a processor assigns the resolver's output.
        /// </summary>
        public XmlDocument ProcessedContent { get; set; }

        public IConfigurationBreakingChangesResolver Resolver { get; }
    }
}
