/*
 * Holds the breaking-change data for one Sitecore version: the XPath expressions of the changed
 * configuration nodes, an optional description URL, and the special-case handlers.
 * ConfigurationBreakingChangeDiscoverer reads these to annotate a configuration.
 */
using System.Collections.Generic;

using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges.SpecialCases;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public class VersionGroup
    {
        /// <summary>
        /// XPath expressions. The discoverer runs each one from the configuration root element.
        /// </summary>
        public List<string> ChangedNodes { get; }

        public string DescriptionUrl { get; }

        public SitecoreVersion SitecoreVersion { get; }

        public List<ISpecialCaseHandler> SpecialCases { get; }

        public VersionGroup(string sitecoreVersion, string descriptionUrl)
        {
            Assert.ArgumentNotNullOrEmpty(sitecoreVersion, nameof(sitecoreVersion));

            // The version string must be non-empty and must parse as a Sitecore version.
            SitecoreVersion = SitecoreVersion.Parse(sitecoreVersion);
            DescriptionUrl = descriptionUrl;
            // Both lists start empty and are filled in by callers through the getters, since the
            // lists themselves can be changed.
            ChangedNodes = new List<string>();
            SpecialCases = new List<ISpecialCaseHandler>();
        }
    }
}
