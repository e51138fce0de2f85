/*
 * Marks configuration nodes that later releases also changed by adding explanatory comments to a
 * copy of the given XML. DetectBreakingChanges copies the document, then asks the metadata for the
 * version groups between the source and target versions. For each group, in that order, it adds
 * hint comments before the nodes its XPath selectors match and then runs the group's special cases
 * on the same copy. Because every group writes into that one copy, AddHint checks for an existing
 * hint so a node matched by several groups gets the warning text only once. The caller's document
 * is never modified.
 */
using System;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using System.Xml.XPath;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
    public interface IConfigurationBreakingChangesResolver
    {
        XmlDocument DetectBreakingChanges(XmlDocument configuration);
    }

    public class ConfigurationBreakingChangesResolver : IConfigurationBreakingChangesResolver
    {
        /// <summary>
        /// Used both as the comment text and as the marker that IsHintCommentExist searches for, so
        /// changing it stops older hints from being recognized.
        /// </summary>
        private const string Hint = "This configuration node was modified or deleted in your source instance and it has also been modified or deleted in a subsequent Sitecore release.";
        /// <summary>
        /// Composite format whose {0} receives the group's description URL.
        /// </summary>
        private const string TargetUrlHint = "For more information, see the configuration file changes document: {0} ";

        public ConfigurationBreakingChangesResolver(IConfigurationBreakingChangesMetadata metadata, IXmlCommentInjector commentInjector, SitecoreVersion sourceInstanceVersion, SitecoreVersion targetInstanceVersion)
        {
            Assert.ArgumentNotNull(metadata, "metadata");
            Assert.ArgumentNotNull(commentInjector, "commentInjector");
            Assert.ArgumentNotNull(sourceInstanceVersion, "sourceInstanceVersion");
            Assert.ArgumentNotNull(targetInstanceVersion, "targetInstanceVersion");
         
            Metadata = metadata;
            CommentInjector = commentInjector;
            SourceInstanceVersion = sourceInstanceVersion;
            TargetInstanceVersion = targetInstanceVersion;
        }
        
        protected IXmlCommentInjector CommentInjector { get; }
        protected IConfigurationBreakingChangesMetadata Metadata { get; }
        protected SitecoreVersion SourceInstanceVersion { get; }
        protected SitecoreVersion TargetInstanceVersion { get; }

        public virtual XmlDocument DetectBreakingChanges(XmlDocument configuration)
        {
            Assert.ArgumentNotNull(configuration, "configuration");
            Assert.IsNotNull(configuration.DocumentElement, "configuration.DocumentElement != null");

            // All later edits go into this copy, so the caller's document stays unchanged.
            var duplicatedDocument = this.DuplicateXmlDocument(configuration);
            Assert.IsNotNull(duplicatedDocument.DocumentElement, "duplicated.DocumentElement != null");

            var configurationRoot = duplicatedDocument.DocumentElement;

            foreach (var versionGroup in Metadata.GetVersionGroups(SourceInstanceVersion, TargetInstanceVersion))
            {
                ProcessChangedNodes(configurationRoot, versionGroup);
                ProcessSpecialCases(configurationRoot, versionGroup);
            }

            return duplicatedDocument;
        }

        /// <summary>
        /// The node must be attached to a document and have a parent, so an XPath that selects an
        /// attribute fails here because attributes have no parent node. If a node is matched by two
        /// groups, it gets one hint but one URL comment for each group that has a non-empty URL.
        /// </summary>
        protected void AddHint(XmlNode node, string descriptionUrl)
        {
            Assert.ArgumentNotNull(node, "node");

            var ownerDocument = node.OwnerDocument;
            Assert.IsNotNull(ownerDocument, "ownerDocument");
            var parentNode = node.ParentNode;
            Assert.IsNotNull(parentNode, "parent");

            if (!this.IsHintCommentExist(node))
            {
                this.CommentInjector.AddCommentBeforeNode(Hint,node);
            }

            // A group with no URL adds only the general hint.
            if (descriptionUrl.IsNullOrEmpty())
            {
                return;
            }

            this.CommentInjector.AddCommentBeforeNode(TargetUrlHint.FormatWith(descriptionUrl), node);
        }

        protected XmlDocument DuplicateXmlDocument(XmlDocument document)
        {
            Assert.ArgumentNotNull(document, "document");

            var copy = new XmlDocument();
            // Serializing and reparsing produces a separate document, so inserted comments never
            // touch the original.
            copy.LoadXml(document.OuterXml);

            return copy;
        }

        protected void ProcessChangedNodes(XmlElement configurationRoot, VersionGroup versionGroup)
        {
            Assert.ArgumentNotNull(configurationRoot, "configurationRoot");
            Assert.ArgumentNotNull(versionGroup, "versionGroup");

            // Each selector is an XPath evaluated relative to the root element, and an empty
            // selector fails the assertion. Selectors that match nothing add no comments.
            foreach (string nodeSelector in versionGroup.ChangedNodes)
            {
                Assert.IsNotNullOrEmpty(nodeSelector, "configChange");

                var selectNodes = configurationRoot.SelectNodes(nodeSelector);
                if (selectNodes != null && selectNodes.Count != 0)
                {
                    foreach (XmlNode selectNode in selectNodes)
                    {
                        this.AddHint(selectNode, versionGroup.DescriptionUrl);
                    }
                }
            }
        }


        protected void ProcessSpecialCases(XmlElement configurationRoot, VersionGroup versionGroup)
        {
            Assert.ArgumentNotNull(configurationRoot, "configurationRoot");
            Assert.ArgumentNotNull(versionGroup, "versionGroup");

            foreach (var specialCase in versionGroup.SpecialCases)
            {
                specialCase.ProcessConfiguration(configurationRoot);
            }
        }
        /// <summary>
        /// Walks back through the node's preceding siblings while they are comments. The first
        /// non-comment sibling ends the search with false, so only a run of adjacent comments
        /// directly before the node counts. Scanning the whole run means URL comments added later
        /// do not hide an earlier hint.
        /// </summary>
        private bool IsHintCommentExist(XmlNode node)
        {
            var navigator = node.CreateNavigator();


            while (navigator.MoveToPrevious())
            {
                if (navigator.UnderlyingObject is XmlNode xmlNode && xmlNode.NodeType == XmlNodeType.Comment)
                {
                    // Checks for containment rather than equality, so any comment that contains
                    // the hint text counts as a hint.
                    if (xmlNode.Value.Contains(Hint))
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }

            return false;

        }
    }
}
