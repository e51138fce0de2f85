/*
 * Reads an app config file through the file-system proxy and returns its configuration/sitecore
 * element. If that element has a configSource attribute, the element is instead read from the
 * referenced file, whose root must be sitecore. A missing node or a missing referenced file raises
 * InvalidOperationException naming the files involved.
 */
using System;
using System.Xml;
using Sitecore.Configuration.Building.Abstractions;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
    public class SitecoreSectionReader : ISitecoreSectionReader
  {
    public XmlElement ReadSitecoreSection(string appConfigPath, BaseConfigurationFileSystemProxy fs)
    {
      XmlDocument xmlDocument = fs.ReadXmlDocument(appConfigPath);
      XmlElement node = xmlDocument.SelectSingleNode("configuration/sitecore") as XmlElement;
      if (node == null)
        throw new InvalidOperationException(string.Format("Unable to find the \"sitecore\" node in the \"{0}\" file. Please ensure that's the valid configuration file.", (object) appConfigPath));
      // GetAttribute returns an empty string when the attribute is absent, so an inline section is
      // returned as is.
      string attribute = node.GetAttribute("configSource");
      if (string.IsNullOrEmpty(attribute))
        return node;
      // The configSource value is handed to the proxy unchanged, not combined with appConfigPath's
      // folder.
      if (!fs.FileExists(attribute))
        throw new InvalidOperationException(string.Format("Unable to find the '{0}' file to resolve \"sitecore\" section content in \"{1}\" file.", (object) attribute, (object) appConfigPath));
      // Only one level of redirection is followed; a configSource on the imported root is not
      // read.
      node = fs.ReadXmlDocument(attribute).SelectSingleNode("sitecore") as XmlElement;
      if (node == null)
        throw new InvalidOperationException(string.Format("Unable to find the \"sitecore\" node in the \"{0}\" file, imported by \"{1}\". ", (object) attribute, (object) appConfigPath) + "Please ensure that's the valid configuration file.");
      return node;
    }
  }
}
