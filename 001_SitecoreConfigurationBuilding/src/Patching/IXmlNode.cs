/*
 * Read-only view of an XML node's type, namespace URI, prefix, local name and value.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System.Xml;

  public interface IXmlNode
  {
    XmlNodeType NodeType { get; }

    string NamespaceURI { get; }

    string Prefix { get; }

    string LocalName { get; }
    
    string Value { get; }
  }
}
