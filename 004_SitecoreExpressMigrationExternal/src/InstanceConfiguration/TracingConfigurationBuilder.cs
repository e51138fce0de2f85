/*
 * Builds a configuration from a base element plus a sequence of patch files, handing the resulting
 * document to a trace receiver after each step. The tracing method creates one patcher that every
 * step shares, so each report shows the cumulative result so far.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Sitecore.Configuration.Building;
using Sitecore.Configuration.Building.Abstractions;
using Sitecore.Configuration.Building.Patching;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
    public class TracingConfigurationBuilder : ConfigurationBuilder
    {
        public TracingConfigurationBuilder(IConfigPatcherFactory configPatcherFactory, ConfigurationAppender configurationAppender, BaseConfigurationFileSystemProxy fileSystem)
            : base(configPatcherFactory, configurationAppender, fileSystem)
        {
        }

        /// <summary>
        /// Resolves the document through the patcher's node's OwnerDocument, which is null when
        /// that node is itself a document; the assertion rejects that case.
        /// </summary>
        private static XmlDocument GetConfigurationDocument(ConfigPatcher configPatcher)
        {
            var xmlDocument = configPatcher.Document.OwnerDocument;
            Assert.IsNotNull(xmlDocument, "Unable to resolve document for the current node.");
            return xmlDocument;
        }

        /// <summary>
        /// Based on the ConfigurationBuilder, adjusted for the needs of ExpressMigration:
        /// reports the configuration document after each appended step.
        /// </summary>
        public void TraceConfigurationBuilding(XmlElement baseConfigurationElement, IEnumerable<string> configurationFilesRelativePaths, IConfigurationTraceEventsReceiver traceEventsReceiver)
        {
            Assert.ArgumentNotNull(baseConfigurationElement, "baseConfigurationElement");
            Assert.ArgumentNotNull(configurationFilesRelativePaths, "configurationFilesRelativePaths");
            Assert.ArgumentNotNull(traceEventsReceiver, "traceEventsReceiver");

            // The base must be appended first, because the files are applied to the same patcher
            // afterwards.
            var configPatcher = CreateConfigPatcher();
            
            AppendInitialConfiguration(baseConfigurationElement, configPatcher);
            // The first report holds only the base configuration.
            traceEventsReceiver.OnConfigurationAppended(GetConfigurationDocument(configPatcher));

            foreach (var configurationFilesRelativePath in configurationFilesRelativePaths)
            {
                try
                {
                    AppendConfigurationFile(configurationFilesRelativePath, configPatcher);
                }
                catch (Exception ex)
                {
                    // Keeps the original exception as the inner one and names the failing path;
                    // files after it are not applied.
                    throw new InvalidOperationException(string.Format("An error occurred during applying the patch file: {0}", configurationFilesRelativePath), ex);
                }

                // A report is made only after a file applies without error, so three paths that
                // all succeed give four reports in total.
                traceEventsReceiver.OnConfigurationAppended(GetConfigurationDocument(configPatcher));
            }
        }
    }
}
