/*
 * Carries the state shared by the processors that migrate one configuration set. The matched
 * files, both difference resolvers, the target location, the source and target versions and the
 * status writer are all fixed at construction. The rule-specific node discoverer is the only
 * settable member: one processor fills it in and later ones read it.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
    public class MigrateConfigurationFilesArgs : PipelineArgs
    {
        public ConfigurationSetMatch ConfigurationSetMatch { get; }

        /// <summary>
        /// Used for files in the diff-generated group.
        /// </summary>
        public IConfigurationDifferenceResolver DiffResolver { get; }

        /// <summary>
        /// Used for files in the patch-generated group.
        /// </summary>
        public IConfigurationDifferenceResolver PatchResolver { get; }

        /// <summary>
        /// Null after construction, and it stays null until a processor sets it. Processors that
        /// assert on it must run after that.
        /// </summary>
        public IRuleSpecificNodeDiscoverer RuleSpecificNodeDiscoverer { get; set; }

        public SitecoreVersion SourceVersion { get; }

        public IMigrationStatusWriter StatusWriter { get; }

        public ILocationProvider TargetLocation { get; }

        public SitecoreVersion TargetVersion { get; }

        /// <summary>
        /// Note that the parameters take patchResolver before diffResolver, which is the reverse of
        /// the order the properties are declared in.
        /// </summary>
        public MigrateConfigurationFilesArgs(ConfigurationSetMatch configurationSetMatch,
            IConfigurationDifferenceResolver patchResolver, IConfigurationDifferenceResolver diffResolver,
            ILocationProvider targetLocation, SitecoreVersion sourceVersion, SitecoreVersion targetVersion, 
            IMigrationStatusWriter statusWriter)
        {
            // Every argument is checked here, so once the args are built every getter except
            // RuleSpecificNodeDiscoverer is non-null.
            Assert.ArgumentNotNull(configurationSetMatch, nameof(configurationSetMatch));
            Assert.ArgumentNotNull(patchResolver, nameof(patchResolver));
            Assert.ArgumentNotNull(diffResolver, nameof(diffResolver));
            Assert.ArgumentNotNull(targetLocation, nameof(targetLocation));
            Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
            Assert.ArgumentNotNull(targetVersion, nameof(targetVersion));
            Assert.ArgumentNotNull(statusWriter, nameof(statusWriter));

            this.ConfigurationSetMatch = configurationSetMatch;
            this.PatchResolver = patchResolver;
            this.DiffResolver = diffResolver;
            this.TargetLocation = targetLocation;
            this.SourceVersion = sourceVersion;
            this.TargetVersion = targetVersion;
            this.StatusWriter = statusWriter;
        }
    }
}
