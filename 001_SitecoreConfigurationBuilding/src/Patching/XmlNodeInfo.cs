/*
 * Holds the IXmlNode fields as plain settable values, with no link to any XML document.
 */
using System.Xml;

namespace Sitecore.Configuration.Building.Patching
{
  public class XmlNodeInfo : IXmlNode
  {
    public XmlNodeType NodeType { get; set; }

    public string NamespaceURI { get; set; }

    public string Prefix { get; set; }

    public string LocalName { get; set; }

    public string Value { get; set; }
  }
}
