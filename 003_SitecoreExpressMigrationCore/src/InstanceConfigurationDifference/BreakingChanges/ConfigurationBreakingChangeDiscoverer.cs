/*
 * Marks configuration nodes affected by changes in later Sitecore releases by inserting XML
 * comments before them. For each version group between the source and target versions, it finds
 * the group's changed nodes by XPath, places a common hint and an optional link hint before each
 * one, and then runs the group's special-case handlers on the same document.
 */
using System.Linq;
using System.Xml;

using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public class ConfigurationBreakingChangeDiscoverer : IConfigurationBreakingChangeDiscoverer
    {
        private const string CommonHint =
            "This configuration node was modified or deleted in your source instance and it has also been modified or deleted in a subsequent Sitecore release.";

        /// <summary>
        /// The {0} placeholder is filled with the version group's description URL.
        /// </summary>
        private const string TargetUrlHint = "For more information, see the configuration file changes document: {0} ";

        protected IXmlCommentInjector CommentInjector { get; }


        protected IConfigurationBreakingChangesMetadata Metadata { get; }

        public ConfigurationBreakingChangeDiscoverer(IConfigurationBreakingChangesMetadata metadata,
            IXmlCommentInjector commentInjector)
        {
            Assert.ArgumentNotNull(metadata, nameof(metadata));
            Assert.ArgumentNotNull(commentInjector, nameof(commentInjector));

            Metadata = metadata;
            CommentInjector = commentInjector;
        }

        public virtual void HighlightBreakingChanges(XmlDocument configuration, SitecoreVersion sourceVersion,
            SitecoreVersion targetVersion)
        {
            Assert.ArgumentNotNull(configuration, nameof(configuration));
            Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
            Assert.ArgumentNotNull(targetVersion, nameof(targetVersion));

            Assert.IsNotNull(configuration.DocumentElement, "configuration.DocumentElement != null");

            var configurationRoot = configuration.DocumentElement;

            foreach (var versionGroup in Metadata.GetVersionGroups(sourceVersion, targetVersion))
            {
                // Changed nodes are handled before special cases within each group, and the groups
                // are handled in the order the metadata returns them.
                ProcessChangedNodes(configurationRoot, versionGroup);
                ProcessSpecialCases(configurationRoot, versionGroup);
            }
        }

        protected void AddHint(XmlNode node, string descriptionUrl)
        {
            Assert.ArgumentNotNull(node, nameof(node));

            // Inserting a comment before a node needs an owner document and a parent, so a
            // detached node or the root is rejected here.
            var ownerDocument = node.OwnerDocument;
            Assert.IsNotNull(ownerDocument, "ownerDocument");

            var parent = node.ParentNode;
            Assert.IsNotNull(parent, "parent");

            // The common hint goes in first and the URL hint second, so both come before the node,
            // in that order.
            CommentInjector.AddUniqueCommentBeforeNode(CommonHint, node);

            // Groups with no description URL get only the common hint.
            if (descriptionUrl.IsNullOrEmpty())
            {
                return;
            }

            var message = TargetUrlHint.FormatWith(descriptionUrl);

            CommentInjector.AddUniqueCommentBeforeNode(message, node);
        }

        private void ProcessChangedNodes(XmlElement configurationRoot, VersionGroup versionGroup)
        {
            Assert.ArgumentNotNull(configurationRoot, nameof(configurationRoot));
            Assert.ArgumentNotNull(versionGroup, nameof(versionGroup));

            // Repeated XPath strings within one group are evaluated only once.
            var changedNodesDistinct = versionGroup.ChangedNodes.Distinct();

            foreach (var configChange in changedNodesDistinct)
            {
                Assert.IsNotNullOrEmpty(configChange, "configChange");

                // Each entry is an XPath expression evaluated from the root element. A path may
                // match many nodes, and each matched node gets the hints.
                var xmlNodeList = configurationRoot.SelectNodes(configChange);

                if (xmlNodeList == null || xmlNodeList.Count == 0)
                {
                    continue;
                }

                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    AddHint(xmlNode, versionGroup.DescriptionUrl);
                }
            }
        }

        private void ProcessSpecialCases(XmlElement configurationRoot, VersionGroup versionGroup)
        {
            Assert.ArgumentNotNull(configurationRoot, nameof(configurationRoot));
            Assert.ArgumentNotNull(versionGroup, nameof(versionGroup));

            foreach (var specialCase in versionGroup.SpecialCases)
            {
                specialCase.ProcessConfiguration(configurationRoot);
            }
        }
    }
}
