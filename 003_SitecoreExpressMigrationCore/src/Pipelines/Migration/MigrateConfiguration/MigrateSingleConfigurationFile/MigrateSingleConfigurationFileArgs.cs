/*
 * Holds one configuration file as it passes through the single-file migration pipeline. It carries
 * the XML document, the location and relative path to write it to, the rule-specific node
 * discoverer, and the source and target versions, all checked as non-null and fixed at
 * construction. It also carries an IsProcessed flag that processors read and set.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile
{
    public class MigrateSingleConfigurationFileArgs : PipelineArgs
    {
        public XmlDocument ConfigurationContent { get; }

        /// <summary>
        /// Starts false. The write step sets it to true, the discover and write steps return early
        /// once it is set, and AssertProcessed fails if it is still false at the end.
        /// </summary>
        public bool IsProcessed { get; set; }

        public IRuleSpecificNodeDiscoverer RuleSpecificNodeDiscoverer { get; }

        public SitecoreVersion SourceVersion { get; }

        public ILocationProvider TargetLocation { get; }

        /// <summary>
        /// The path, relative to TargetLocation, that the write step saves the document under.
        /// </summary>
        public string TargetRelativeFilePath { get; }

        public SitecoreVersion TargetVersion { get; }

        public MigrateSingleConfigurationFileArgs(string targetRelativeFilePath, XmlDocument configurationContent,
            ILocationProvider targetLocation, IRuleSpecificNodeDiscoverer ruleSpecificNodeDiscoverer, SitecoreVersion sourceVersion, SitecoreVersion targetVersion)
        {
            // The path must be non-empty as well as non-null, since it becomes the written file's
            // name.
            Assert.ArgumentNotNullOrEmpty(targetRelativeFilePath, nameof(targetRelativeFilePath));
            Assert.ArgumentNotNull(configurationContent, nameof(configurationContent));
            Assert.ArgumentNotNull(targetLocation, nameof(targetLocation));
            Assert.ArgumentNotNull(ruleSpecificNodeDiscoverer, nameof(ruleSpecificNodeDiscoverer));
            Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
            Assert.ArgumentNotNull(targetVersion, nameof(targetVersion));

            this.TargetRelativeFilePath = targetRelativeFilePath;
            this.ConfigurationContent = configurationContent;
            this.TargetLocation = targetLocation;
            this.RuleSpecificNodeDiscoverer = ruleSpecificNodeDiscoverer;
            this.SourceVersion = sourceVersion;
            this.TargetVersion = targetVersion;
        }
    }
}
