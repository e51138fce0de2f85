/*
 * Turns changed elements into a patch configuration document. CreateResultDocument returns a
 * configuration root that declares the patch and set namespace prefixes. Each Handle method picks
 * a patch generator for the element through the element resolver and has it build a patch node for
 * the change. The node is then injected into the result document at the container's position. Only
 * added-element patches also receive the source instance configuration.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference {
    public class GeneratePatchChangedElementHandler : IChangedElementHandler {
        private readonly IElementResolver elementResolver;
        private readonly IXmlContentInjector xmlContentInjector;
        /// <summary>
        /// Read only when building patches for added elements.
        /// </summary>
        private readonly IInstanceConfiguration sourceInstanceConfiguration;

        public GeneratePatchChangedElementHandler(IElementResolver elementResolver, IXmlContentInjector xmlContentInjector, 
            IInstanceConfiguration sourceInstanceConfiguration) {
            Assert.ArgumentNotNull(elementResolver, nameof(elementResolver));
            Assert.ArgumentNotNull(xmlContentInjector, nameof(xmlContentInjector));
            Assert.ArgumentNotNull(sourceInstanceConfiguration, nameof(sourceInstanceConfiguration));
            this.elementResolver = elementResolver;
            this.xmlContentInjector = xmlContentInjector;
            this.sourceInstanceConfiguration = sourceInstanceConfiguration;
        }

        /// <summary>
        /// Both documents are ignored. The result depends only on the WellKnownConstants prefixes
        /// and URIs, which bind the patch and set namespaces on the root so nodes injected beneath
        /// it can use those prefixes.
        /// </summary>
        public XmlDocument CreateResultDocument(XmlDocument source, XmlDocument comparison) {
            var result = new XmlDocument();
            result.LoadXml(
                "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                string.Format("<configuration xmlns:{0}=\"{1}\" xmlns:{2}=\"{3}\"></configuration>", WellKnownConstants.DefaultPatchNamespacePrefix, WellKnownConstants.PatchNamespace, 
                    WellKnownConstants.DefaultSetNamespacePrefix, WellKnownConstants.SetNamespace)
            );
            return result;
        }

        /// <summary>
        /// Unlike the diff handler, these methods do not assert their arguments, so a null
        /// container fails at the Element access.
        /// </summary>
        public void HandleAddedElement(IElementContainer elementContainer, XmlDocument resultDocument) {
            var patchGenerator = GetPatchGenerator(elementContainer.Element);
            var patch = patchGenerator.GetAddedElementPatch(elementContainer, resultDocument, sourceInstanceConfiguration);
            xmlContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
        }

        public void HandleDeletedElement(IElementContainer elementContainer, XmlDocument resultDocument) {
            var patchGenerator = GetPatchGenerator(elementContainer.Element);
            var patch = patchGenerator.GetDeletedElementPatch(elementContainer, resultDocument);
            xmlContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
        }

        public void HandleModifiedElement(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument) {
            var patchGenerator = GetPatchGenerator(elementContainer.Element);
            // The patch generator receives the comparison document's matching element alongside
            // the container.
            var patch = patchGenerator.GetModifiedElementPatch(elementContainer, comparisonMatch, resultDocument);
            xmlContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
        }

        private IPatchGenerator GetPatchGenerator(XmlElement element) {
            return elementResolver.ResolvePatchGenerator(element);
        }
    }
}
