/*
 * Contract for reading the sitecore section element of a configuration file through a file-system
 * proxy.
 */
using System.Xml;
using Sitecore.Configuration.Building.Abstractions;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public interface ISitecoreSectionReader
  {
    XmlElement ReadSitecoreSection(string appConfigPath, BaseConfigurationFileSystemProxy fs);
  }
}
