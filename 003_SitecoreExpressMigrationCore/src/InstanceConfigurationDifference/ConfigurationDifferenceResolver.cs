using System;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Represents default configuration difference resolver.
    /// </summary>
    public class ConfigurationDifferenceResolver : IConfigurationDifferenceResolver
    {
        #region Fields

        /// <summary>
        /// Supported operation of handling changed elements.
        /// </summary>
        private readonly IChangedElementHandler changedElementHandler;

        /// <summary>
        /// Operation of resolving changed elements.
        /// </summary>
        private readonly IChangedElementResolver changedElementResolver;

        /// <summary>
        /// Operation of injecting xml content to <see cref="XmlDocument"/>.
        /// </summary>
        private readonly IXmlContentInjector xmlContentInjector;

        #endregion Fields 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDifferenceResolver"/> class.
        /// </summary>
        /// <param name="changedElementResolver">Operation of resolving changed elements.</param>
        /// <param name="changedElementHandler">Supported operation of handling changed elements.</param>
        /// <param name="xmlContentInjector">Operation of injecting xml content to <see cref="XmlDocument"/>.</param>
        public ConfigurationDifferenceResolver(
            IChangedElementResolver changedElementResolver,
            IChangedElementHandler changedElementHandler,
            IXmlContentInjector xmlContentInjector)
        {
            Assert.ArgumentNotNull(changedElementResolver, "changedElementResolver");
            Assert.ArgumentNotNull(changedElementHandler, "changedElementHandler");
            Assert.ArgumentNotNull(xmlContentInjector, "xmlContentInjector");

            this.changedElementResolver = changedElementResolver;
            this.changedElementHandler = changedElementHandler;
            this.xmlContentInjector = xmlContentInjector;
        }

        #endregion Constructors 

        #region Public methods

        /// <summary>
        /// Resolves the configuration difference between two <see cref="XmlDocument"/>.
        /// </summary>
        /// <param name="document">The original <see cref="XmlDocument"/> instance.</param>
        /// <param name="comparison">The comparison <see cref="XmlDocument"/> instance.</param>
        /// <returns>Resolved configuration difference between instances. Depends on operation operation instance, can be equal to difference or to patch configuration element.</returns>
        /// <exception cref="InvalidOperationException">Thrown when operation <see cref="ElementChangeType"/> is invalid.</exception>
        public XmlDocument ResolveConfigurationDifference(XmlDocument document, XmlDocument comparison)
        {
            Assert.ArgumentNotNull(document, "document");
            Assert.ArgumentNotNull(comparison, "comparison");

            var resultDocument = this.changedElementHandler.CreateResultDocument(document, comparison);
            var changedElements = this.changedElementResolver.ResolveChangedElements(document, comparison);
            foreach (var changedElement in changedElements)
            {
                // Changes in containers that ignore element changes are skipped, except deletions,
                // which are always passed on to the handler or the invalid-element path.
                if (changedElement.ElementContainer.IgnoreElementChanges && changedElement.ChangeType != ElementChangeType.Deleted)
                {
                    continue;
                }

                // Invalid elements never reach the handler; they are copied whole with a hint
                // comment, so one bad node does not stop the rest of the comparison.
                if (!changedElement.IsValid)
                {
                    this.HandleInvalidElement(changedElement.ElementContainer, resultDocument);
                    continue;
                }

                switch (changedElement.ChangeType)
                {
                    case ElementChangeType.Added:
                        this.changedElementHandler.HandleAddedElement(changedElement.ElementContainer, resultDocument);
                        break;
                    case ElementChangeType.Modified:
                        // A modified element must carry its match from the comparison document,
                        // because the handler compares the two.
                        Assert.IsNotNull(changedElement.ComparisonMatch, "Matched element should be initialized for modified element.");
                        this.changedElementHandler.HandleModifiedElement(changedElement.ElementContainer, changedElement.ComparisonMatch, resultDocument);
                        break;
                    case ElementChangeType.Deleted:
                        this.changedElementHandler.HandleDeletedElement(changedElement.ElementContainer, resultDocument);
                        break;
                    default:
                        // Only Added, Modified and Deleted are handled; any other value, such as
                        // one added to the enum later, fails loudly instead of being dropped.
                        throw new InvalidOperationException(string.Format("Invalid option of changed configuration node: {0}", changedElement.ChangeType));
                }
            }

            // The handler is expected to create the result document with a root element; the
            // emptiness check below depends on that.
            Assert.IsNotNull(resultDocument.DocumentElement, "DocumentElement");
            // A root with no children means no change was written, so null is returned instead of
            // an empty document; callers must handle null.
            if (resultDocument.DocumentElement.FirstChild == null)
            {
                return null;
            }

            return resultDocument;
        }

        #endregion Public methods 

        #region Private methods

        /// <summary>
        /// Hint added before nodes that could not be processed.
        /// </summary>
        public static readonly string InvalidNodeHint = "The whole node content has not been processed. The most possible reason of this - incorrect node.";
        private void HandleInvalidElement(IElementContainer elementContainer, XmlDocument resultDocument)
        {
            // The copy is deep, so the invalid element keeps all of its content in the result.
            var importedNode = this.xmlContentInjector.AddToResultDocument(elementContainer.Element, elementContainer, resultDocument, true);
            // The hint goes before the imported node, so it lands under the same parent that
            // AddToResultDocument created or found.
            this.xmlContentInjector.AddCommentBeforeNode(InvalidNodeHint, importedNode);
        }

        #endregion Private methods 
    }
}
