/*
 * Turns two configuration documents into the set of XPaths of elements that differ. Both documents
 * are first given a configuration root, then passed to the changed element resolver. Each change's
 * container XPath goes into a set, so repeated paths collapse into one.
 */
using System.Collections.Generic;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference {
    public class ConfigurationDocumentComparator : IConfigurationDocumentComparator {

        private readonly IChangedElementResolver changedElementResolver;

        public ConfigurationDocumentComparator(IChangedElementResolver changedElementResolver) {
            Assert.ArgumentNotNull(changedElementResolver, nameof(changedElementResolver));
            this.changedElementResolver = changedElementResolver;
        }

        /// <summary>
        /// A document already rooted at configuration is returned as is. Otherwise its root must be
        /// named sitecore, and a deep copy of that root is placed under a configuration root in a
        /// new document, leaving the input untouched. Any other root name fails the assertion.
        /// </summary>
        private static XmlDocument EnsureConfigurationNodeInRoot(XmlDocument document) {
            // Ensure that root elements are named configuration
            Assert.IsNotNull(document.DocumentElement, "DocumentElement");
            if (document.DocumentElement.Name.EqualsOrdinal("configuration")) {
                return document;
            }
            // Wrap sitecore element into a configuration element
            var resultDocument = new XmlDocument();
            resultDocument.LoadXml("<configuration></configuration>");
            var sitecore = document.DocumentElement;
            Assert.IsTrue(sitecore.Name.EqualsOrdinal("sitecore"), "Impossible to retrieve sitecore section.");
            var sitecoreNodeImport = resultDocument.ImportNode(sitecore, true);
            Assert.IsNotNull(resultDocument.DocumentElement, "DocumentElement");
            resultDocument.DocumentElement.AppendChild(sitecoreNodeImport);
            return resultDocument;
        }

        /// <summary>
        /// Returns the list of config file node xpath which are changed against the base configuration
        /// </summary>
        /// <param name="currentConfig">The target config XmlDocument</param>
        /// <param name="baseConfig">The base config XmlDocument</param>
        /// <returns>List of xpath queries</returns>
        public IEnumerable<string> GetDifferenceAsNodeXPaths(XmlDocument currentConfig, XmlDocument baseConfig) {
            Assert.ArgumentNotNull(currentConfig, nameof(currentConfig));
            Assert.ArgumentNotNull(baseConfig, nameof(baseConfig));
            var target = EnsureConfigurationNodeInRoot(currentConfig);
            var baseDoc = EnsureConfigurationNodeInRoot(baseConfig);
            var changedElementXPaths = new HashSet<string>();
            // currentConfig is the document side and baseConfig the comparison side, so Added
            // means present only in the current configuration.
            var changes = changedElementResolver.ResolveChangedElements(target, baseDoc);
            foreach (var change in changes) {
                // Containers that ignore element changes suppress their Added and Modified entries
                // but still report Deleted ones.
                if (change.ElementContainer.IgnoreElementChanges && change.ChangeType != ElementChangeType.Deleted) {
                    continue;
                }
                var elementXPath = change.ElementContainer.ResolveXpath(true);
                changedElementXPaths.Add(elementXPath);
            }
            // The paths come back as a HashSet, whose enumeration order is unspecified.
            return changedElementXPaths;
        }
    }
}
