/*
 * Exposes a DOM XmlNode through the element, node and source interfaces, passing node properties
 * straight through. Attributes and children are wrapped in new instances carrying the same source
 * name. A name given at the root therefore follows every node reached below it.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;

  public class XmlDomSource : IXmlElement, IXmlNode, IXmlSource
  {
    private XmlNode node;
    private string sourceName;

    /// <summary>
    /// Without a name, the source name is empty.
    /// </summary>
    public XmlDomSource(XmlNode node) : this(node, string.Empty)
    {
    }

    public XmlDomSource(XmlNode node, string sourceName)
    {
      this.node = node;
      this.sourceName = sourceName;
    }

    public XmlNode Node
    {
      get
      {
        return this.node;
      }
    }

    public XmlNodeType NodeType
    {
      get
      {
        return this.node.NodeType;
      }
    }

    public string NamespaceURI
    {
      get
      {
        return this.node.NamespaceURI;
      }
    }

    public string Prefix
    {
      get
      {
        return this.node.Prefix;
      }
    }

    public string LocalName
    {
      get
      {
        return this.node.LocalName;
      }
    }

    public string Value
    {
      get
      {
        return this.node.Value;
      }
    }

    public IEnumerable<IXmlNode> GetAttributes()
    {
      var attributes = this.node.Attributes;
      if (attributes == null)
      {
        // XmlNode.Attributes is null for non-element nodes, such as text, so those return an empty
        // sequence.
        return new IXmlNode[0];
      }

      return attributes.Cast<XmlAttribute>().Select(a => new XmlDomSource(a, this.SourceName));
    }

    public IEnumerable<IXmlElement> GetChildren()
    {
      // Every child is wrapped, including text and comment nodes. The query is deferred, so each
      // enumeration builds fresh wrappers.
      return this.node.ChildNodes.Cast<XmlNode>().Select(node => new XmlDomSource(node, this.SourceName)).Cast<IXmlElement>();
    }

    public string SourceName
    {
      get
      {
        return this.sourceName;
      }
    }
  }
}
