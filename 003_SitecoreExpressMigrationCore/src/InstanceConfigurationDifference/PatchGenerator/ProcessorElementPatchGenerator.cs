/*
 * Extends the default patch generator for added processor elements by anchoring each added
 * processor to its neighbours in the source configuration. After the base patch is built, the
 * processor is looked up in the source instance configuration by XPath. If it is found and carries
 * no position attribute of its own, the nearest preceding sibling processor gives patch:after, or
 * else the nearest following one gives patch:before. The anchor value is a processor XPath built
 * from the neighbour's type, ref and method attributes.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator
{
    /// <summary>
    /// Only the added-element patch is overridden; deleted and modified patches keep the base
    /// behaviour.
    /// </summary>
    public class ProcessorElementPatchGenerator : DefaultPatchGenerator
    {
        public ProcessorElementPatchGenerator(
            IElementDifferenceResolver elementDifferenceResolver,
            IXmlCommentInjector commentInjector,
            string uniqueAttributeName) : base(elementDifferenceResolver, commentInjector, uniqueAttributeName)
        {
        }

        public ProcessorElementPatchGenerator(
            IElementDifferenceResolver elementDifferenceResolver,
            IXmlCommentInjector commentInjector,
            string uniqueAttributeName,
            IConfigurationNodeHelper nodeHelper) : base(elementDifferenceResolver, commentInjector, uniqueAttributeName, nodeHelper)
        {
        }

        private static void AddPatchAttribute(XmlNode patch, XmlElement relatedProcessorInSource, string patchType, XmlDocument resultDocument)
        {
            Assert.ArgumentNotNull(patch, nameof(patch));
            Assert.ArgumentNotNull(relatedProcessorInSource, nameof(relatedProcessorInSource));
            Assert.ArgumentNotNullOrEmpty(patchType, nameof(patchType));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var patchAttributeContent = new StringBuilder("processor");
            var typeValue = relatedProcessorInSource.GetAttributeValueOrNull("type");
            var refValue = relatedProcessorInSource.GetAttributeValueOrNull("ref");
            var methodValue = relatedProcessorInSource.GetAttributeValueOrNull("method");
            // Without a type or a ref the neighbour cannot be identified, so no attribute is added
            // even when a method is present.
            if (typeValue.IsNullOrEmpty() && refValue.IsNullOrEmpty())
            {
                return;
            }

            void AppendAttributeValue2PatchContent(string attributeName, string attributeValue)
            {
                if (attributeValue.IsNullOrEmpty())
                {
                    return;
                }

                patchAttributeContent.Append($"[@{attributeName}='{attributeValue}']");
            }

            AppendAttributeValue2PatchContent("type", typeValue);
            AppendAttributeValue2PatchContent("ref", refValue);
            AppendAttributeValue2PatchContent("method", methodValue);
            Assert.IsNotNull(patch.OwnerDocument, "patchNode.OwnerDocument");
            var patchAttribute = patch.OwnerDocument.CreateAttribute(WellKnownConstants.DefaultPatchNamespacePrefix, patchType, WellKnownConstants.PatchNamespace);
            patchAttribute.Value = patchAttributeContent.ToString();
            Assert.IsNotNull(patch.Attributes, "patch.Attributes != null");
            patch.Attributes.Append(patchAttribute);
        }

        /// <summary>
        /// Strips the leading configuration segment and looks the remaining path up in the instance
        /// configuration, returning null when the node is not found or is not an element.
        /// </summary>
        private static XmlElement GetProcessorNodeFromInstanceConfiguration(string processorNodeXpath, Data.Instance.Configuration.IInstanceConfiguration instanceConfiguration)
        {
            Assert.IsTrue(processorNodeXpath.StartsWith("/configuration/", StringComparison.OrdinalIgnoreCase), "Invalid processor node xpath.");
            // The prefix "/configuration/" is 15 characters, and Substring(14) keeps its trailing
            // slash: "/configuration/sitecore/x" becomes "/sitecore/x".
            var instanceConfigurationXpath = processorNodeXpath.Substring(14);
            Assert.IsNotNullOrEmpty(instanceConfigurationXpath, "Couldn't build xpath of processor node in instance configuration.");
            return instanceConfiguration.GetConfigNode(instanceConfigurationXpath, false) as XmlElement;
        }

        /// <summary>
        /// Steps through siblings with the given move function and returns the first element named
        /// processor, or null once the move fails.
        /// </summary>
        private static XmlElement ResolveRelatedProcessor(XmlElement processorInSource, Func<XPathNavigator, bool> navigateFunc)
        {
            Assert.ArgumentNotNull(processorInSource, nameof(processorInSource));
            Assert.ArgumentNotNull(navigateFunc, nameof(navigateFunc));
            var relatedProcessorNavigator = processorInSource.CreateNavigator();
            XmlElement relatedProcessorInSource = null;
            while (navigateFunc(relatedProcessorNavigator))
            {
                // Comments, text and elements with other names are passed over, so the nearest
                // processor is found even with other nodes in between.
                if (relatedProcessorNavigator.NodeType == XPathNodeType.Element)
                {
                    if (relatedProcessorNavigator.UnderlyingObject is XmlElement element && element.LocalName.EqualsOrdinal("processor"))
                    {
                        relatedProcessorInSource = element;
                        break;
                    }
                }
            }

            return relatedProcessorInSource;
        }

        public override XmlNode GetAddedElementPatch(IElementContainer elementContainer, XmlDocument resultDocument, Data.Instance.Configuration.IInstanceConfiguration sourceInstanceConfiguration)
        {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            Assert.ArgumentNotNull(sourceInstanceConfiguration, nameof(sourceInstanceConfiguration));
            var patch = base.GetAddedElementPatch(elementContainer, resultDocument, sourceInstanceConfiguration);
            // The element's XPath is resolved with false and used to find the same processor in
            // the source instance configuration.
            var processorNodeXpath = elementContainer.ResolveXpath(false);
            var processorInSource = GetProcessorNodeFromInstanceConfiguration(processorNodeXpath, sourceInstanceConfiguration);
            if (processorInSource == null)
            {
                // Without a matching processor in the source there is no neighbour to anchor to,
                // so the base patch is returned unchanged.
                return patch;
            }

            Assert.IsTrue(processorInSource.NodeType == XmlNodeType.Element, "Found node is not xml element.");
            // The position attribute is read from the added element itself; if it already sets
            // one, no other anchor is added.
            var processorInSourcePositionAttribute = this.NodeHelper.GetPositionAttribute(elementContainer.Element);
            if (processorInSourcePositionAttribute != null)
            {
                return patch;
            }

            // A preceding processor is preferred, placing the added processor after it.
            var relatedProcessorToPatchPositionInSource = ResolveRelatedProcessor(processorInSource, navigator => navigator.MoveToPrevious());
            if (relatedProcessorToPatchPositionInSource != null)
            {
                AddPatchAttribute(patch, relatedProcessorToPatchPositionInSource, "after", resultDocument);
                return patch;
            }

            // Only when no processor precedes it is the next processor used, placing the added one
            // before it.
            var relatedProcessorForPatchPosition = ResolveRelatedProcessor(processorInSource, navigator => navigator.MoveToNext());
            if (relatedProcessorForPatchPosition != null)
            {
                AddPatchAttribute(patch, relatedProcessorForPatchPosition, "before", resultDocument);
                return patch;
            }

            // A processor with no processor siblings keeps the base patch without a position
            // anchor.
            return patch;
        }
    }
}
