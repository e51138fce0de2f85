/*
 * Loads an XML file from disk into an XmlDocument.
 */
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public static class XmlUtil
    {
        public static XmlDocument LoadXmlFile(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            var xmlDocument = new XmlDocument();
            // With no resolver, external resources such as DTDs or entities named in the file are
            // not fetched while it loads.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(path);
            return xmlDocument;
        }
    }
}
