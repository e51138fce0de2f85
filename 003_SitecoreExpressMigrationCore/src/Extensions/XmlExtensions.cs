namespace Sitecore.ExpressMigration.Core.Extensions
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  using Diagnostics;

  public static class XmlExtensions
  {
    /// <summary>
    /// Gives the element's path from the root for messages, e.g. "/sitecore/pipelines/initialize".
    /// </summary>
    public static string GetNodePath(this XElement element)
    {
      return "/" + string.Join("/", element.AncestorsAndSelf().Reverse().Select(e => e.Name.LocalName));
    }

    public static XmlNode ToXmlNode(this XElement element)
    {
      var document = new XmlDocument();
      using (var reader = element.CreateReader())
      {
        document.Load(reader);
      }

      return document.DocumentElement;
    }

    public static string GetAttributeValueOrNull(this XmlNode node, string name)
    {
      return node.Attributes?[name]?.Value;
    }

    /// <summary>
    /// With assert set, a missing attribute throws; otherwise it gives null.
    /// </summary>
    public static string GetAttributeValue(this XmlElement element, string name, bool assert)
    {
      var attribute = element.Attributes[name];
      if (assert)
      {
        Assert.IsNotNull(attribute, $"The '{element.Name}' element has no '{name}' attribute.");
      }

      return attribute?.Value;
    }

    public static bool ContainsAttribute(this XmlElement element, string name) => element.HasAttribute(name);

    public static IEnumerable<string> GetAttributeNames(this XmlElement element)
    {
      return element.Attributes.Cast<XmlAttribute>().Select(a => a.Name);
    }

    /// <summary>
    /// The element's own text (its text and CDATA children, not its descendants'), or null when it
    /// has none.
    /// </summary>
    public static string GetNodeTextValueOrNull(this XmlElement element)
    {
      var textNodes = element.ChildNodes.Cast<XmlNode>()
        .Where(n => n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA)
        .ToList();

      return textNodes.Count == 0 ? null : string.Concat(textNodes.Select(n => n.Value));
    }
  }
}
