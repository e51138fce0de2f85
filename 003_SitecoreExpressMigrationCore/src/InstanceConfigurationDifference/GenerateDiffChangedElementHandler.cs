/*
 * Builds a readable diff document from changed elements. CreateResultDocument produces an empty
 * root carrying the merged root attributes of both inputs. Each Handle method asks the element
 * resolver for a diff generator suited to the element and gets a diff node for that kind of
 * change. It then injects the node into the given result document at the container's position and
 * puts a hint comment before it.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference {
    public class GenerateDiffChangedElementHandler : IChangedElementHandler {

        /// <summary>
        /// These strings become the text of the comment inserted before each injected diff.
        /// </summary>
        public static readonly string ElementIsAddedHint = "The node has been added";
        public static readonly string ElementIsDeletedHint = "The node has been deleted";
        public static readonly string ElementIsModifiedHint = "The node has been modified";

        private readonly IElementResolver elementResolver;
        private readonly IXmlContentInjector xmlContentInjector;

        public GenerateDiffChangedElementHandler(IElementResolver elementResolver, IXmlContentInjector xmlContentInjector) {
            Assert.ArgumentNotNull(elementResolver, nameof(elementResolver));
            Assert.ArgumentNotNull(xmlContentInjector,nameof(xmlContentInjector));
            this.elementResolver = elementResolver;
            this.xmlContentInjector = xmlContentInjector;
        }

        /// <summary>
        /// Copies only attributes the element lacks, matched by qualified name. An attribute
        /// already present wins, so whichever collection is imported first takes precedence on
        /// conflicts.
        /// </summary>
        private static void ImportAttributes(XmlElement element, XmlAttributeCollection attributes) {
            Assert.IsNotNull(element.OwnerDocument, "element.OwnerDocument");
            foreach (XmlAttribute attribute in attributes) {
                if (element.Attributes[attribute.Name] != null) {
                    continue;
                }
                var attributeImport = element.OwnerDocument.ImportNode(attribute, false) as XmlAttribute;
                Assert.IsNotNull(attributeImport, "Could not import attribute");
                element.Attributes.Append(attributeImport);
            }
        }

        public XmlDocument CreateResultDocument(XmlDocument source, XmlDocument comparison) {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            var sourceRoot = source.DocumentElement;
            Assert.IsNotNull(sourceRoot, nameof(sourceRoot));
            var comparisonRoot = comparison.DocumentElement;
            Assert.IsNotNull(comparisonRoot, nameof(comparisonRoot));
            // Root names are compared ordinally, so for example configuration against sitecore
            // fails the assertion.
            Assert.IsTrue(sourceRoot.Name.EqualsOrdinal(comparisonRoot.Name), "Could not match root elements between source and comparison configurations.");
            // The new root takes only the source root's local name with an empty namespace, so any
            // prefix or namespace on the source root is dropped.
            var configuration = source.CreateElement(sourceRoot.LocalName, string.Empty);
            ImportAttributes(configuration, sourceRoot.Attributes);
            // Comparison attributes fill only the gaps. For example, source version="1" and
            // comparison version="2" mode="x" gives version="1" mode="x".
            ImportAttributes(configuration, comparisonRoot.Attributes);
            var result = new XmlDocument();
            // Reloading the OuterXml yields a fresh document detached from source, holding just
            // this empty root plus the declaration prepended next.
            result.LoadXml(configuration.OuterXml);
            var versionInfo = result.CreateXmlDeclaration("1.0", "utf-8", null);
            result.PrependChild(versionInfo);
            return result;
        }

        public void HandleAddedElement(IElementContainer elementContainer, XmlDocument resultDocument) {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var diffGenerator = GetDiffGenerator(elementContainer.Element);
            AddDifference(diffGenerator.GetAddedElementDiff(elementContainer), ElementIsAddedHint, elementContainer, resultDocument);
        }

        public void HandleDeletedElement(IElementContainer elementContainer, XmlDocument resultDocument) {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var diffGenerator = GetDiffGenerator(elementContainer.Element);
            AddDifference(diffGenerator.GetDeletedElementDiff(elementContainer), ElementIsDeletedHint, elementContainer, resultDocument);
        }

        public void HandleModifiedElement(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument) {
            Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
            Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));
            var diffGenerator = GetDiffGenerator(elementContainer.Element);
            AddDifference(diffGenerator.GetModifiedElementDiff(elementContainer), ElementIsModifiedHint, elementContainer, resultDocument);
        }

        private void AddDifference(XmlNode diff, string hint, IElementContainer elementContainer, XmlDocument resultDocument) {
            // The node returned by the injector is where the hint comment is placed, immediately
            // before it.
            var additionTargetContainer = xmlContentInjector.AddToResultDocument(diff, elementContainer, resultDocument, true);
            xmlContentInjector.AddCommentBeforeNode(hint, additionTargetContainer);
        }

        /// <summary>
        /// The generator is chosen per element, so different elements can yield differently shaped
        /// diffs.
        /// </summary>
        private IDiffGenerator GetDiffGenerator(XmlElement element) {
            return elementResolver.ResolveDiffGenerator(element);
        }
    }
}
