/*
 * Queries an instance's configuration by XPath, returns the whole configuration element, and reads
 * named settings; single lookups take an assert flag.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
  public interface IInstanceConfiguration
  {
    XmlNode GetConfigNode(string xpath, bool assert);
    XmlNodeList GetConfigNodes(string xpath);
    XmlElement GetConfiguration();
    string GetSetting(string setting, bool assert);
  }
}
