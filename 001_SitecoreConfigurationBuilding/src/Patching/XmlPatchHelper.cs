namespace Sitecore.Configuration.Building.Patching
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// Merges a patch element into a target node. A patch child merges into the first target child
  /// of the same name whose attributes include all of its identifying attributes, else it is added.
  /// In the patch namespace, the attributes before/b, after/a and instead/i (an XPath relative to
  /// the parent) place the child, and the child elements attribute/a, deleteattribute/da and
  /// delete/d change or remove the element. Set-namespace attributes overwrite the attribute of
  /// the same local name; text in a patch replaces the target's text.
  /// </summary>
  public class XmlPatchHelper
  {
    private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

    private readonly IElementIdentification elementIdentification;

    public XmlPatchHelper(IElementIdentification elementIdentification)
    {
      this.elementIdentification = elementIdentification;
    }

    public void MergeNodes(XmlNode target, IXmlElement patch, XmlPatchNamespaces ns)
    {
      if (!this.ShouldPatchNode(target, patch, ns))
      {
        return;
      }

      foreach (var attribute in this.GetAttributesToCopy(patch, ns))
      {
        this.SetAttribute(target, attribute.Prefix, attribute.LocalName, attribute.NamespaceURI, attribute.Value);
      }

      foreach (var attribute in patch.GetAttributes().Where(a => a.NamespaceURI == ns.SetNamespace))
      {
        this.SetAttribute(target, string.Empty, attribute.LocalName, string.Empty, attribute.Value);
      }

      var value = GetValue(patch);
      if (value != null)
      {
        foreach (var text in target.ChildNodes.Cast<XmlNode>().Where(IsText).ToList())
        {
          target.RemoveChild(text);
        }

        target.AppendChild(GetDocument(target).CreateTextNode(value));
      }

      foreach (var child in patch.GetChildren())
      {
        if (!this.ShouldProcessPatchNode(child))
        {
          continue;
        }

        if (child.NamespaceURI != ns.PatchNamespace)
        {
          this.MergeChild(target, child, ns);
          continue;
        }

        switch (child.LocalName)
        {
          case "a":
          case "attribute":
            var attributeValue = GetAttributeValue(child, "value") ?? GetValue(child) ?? string.Empty;
            this.SetAttribute(target, string.Empty, GetAttributeValue(child, "name"), string.Empty, attributeValue);
            break;
          case "da":
          case "deleteattribute":
            target.Attributes?.RemoveNamedItem(GetAttributeValue(child, "name"));
            break;
          case "d":
          case "delete":
            // The element is gone, so the rest of its patch has nothing to apply to.
            target.ParentNode?.RemoveChild(target);
            return;
        }
      }
    }

    protected virtual IEnumerable<IXmlNode> GetAttributesToCopy(IXmlElement element, XmlPatchNamespaces ns)
    {
      return element.GetAttributes().Where(a => a.NamespaceURI != XmlnsNamespace && !this.IsSpecificNamespace(a, ns));
    }

    /// <summary>
    /// A patch element applies only to a target of the same name.
    /// </summary>
    protected virtual bool ShouldPatchNode(XmlNode target, IXmlElement patch, XmlPatchNamespaces ns)
    {
      return target.LocalName == patch.LocalName && target.NamespaceURI == patch.NamespaceURI;
    }

    /// <summary>
    /// Only element children are processed; text is taken as the element's value, comments are
    /// dropped.
    /// </summary>
    protected virtual bool ShouldProcessPatchNode(IXmlElement patchNode)
    {
      return patchNode.NodeType == XmlNodeType.Element;
    }

    protected virtual bool IsSpecificNamespace(IXmlNode node, XmlPatchNamespaces patchNamespaces)
    {
      return node.NamespaceURI == patchNamespaces.PatchNamespace || node.NamespaceURI == patchNamespaces.SetNamespace;
    }

    private static bool IsText(XmlNode node)
    {
      return node.NodeType == XmlNodeType.Text || node.NodeType == XmlNodeType.CDATA;
    }

    private static XmlDocument GetDocument(XmlNode node)
    {
      return node as XmlDocument ?? node.OwnerDocument;
    }

    private static string GetAttributeValue(IXmlElement element, string localName)
    {
      return element.GetAttributes().Where(a => string.IsNullOrEmpty(a.NamespaceURI) && a.LocalName == localName).Select(a => a.Value).FirstOrDefault();
    }

    /// <summary>
    /// The element's text, or null when it has none.
    /// </summary>
    private static string GetValue(IXmlElement element)
    {
      var texts = element.GetChildren().Where(c => c.NodeType == XmlNodeType.Text || c.NodeType == XmlNodeType.CDATA).Select(c => c.Value).ToList();
      return texts.Count == 0 ? null : string.Concat(texts);
    }

    private void MergeChild(XmlNode target, IXmlElement patch, XmlPatchNamespaces ns)
    {
      var node = this.FindMatch(target, patch);
      var position = patch.GetAttributes().FirstOrDefault(a => a.NamespaceURI == ns.PatchNamespace && "|a|after|b|before|i|instead|".Contains("|" + a.LocalName + "|"));
      if (node == null)
      {
        node = GetDocument(target).CreateElement(patch.Prefix, patch.LocalName, patch.NamespaceURI);
        target.AppendChild(node);
      }

      var reference = position == null ? null : target.SelectSingleNode(position.Value);
      if (reference != null && reference != node)
      {
        target.RemoveChild(node);
        switch (position.LocalName)
        {
          case "a":
          case "after":
            target.InsertAfter(node, reference);
            break;
          case "b":
          case "before":
            target.InsertBefore(node, reference);
            break;
          default:
            target.ReplaceChild(node, reference);
            break;
        }
      }

      this.MergeNodes(node, patch, ns);
    }

    private XmlNode FindMatch(XmlNode target, IXmlElement patch)
    {
      var significantAttributes = this.elementIdentification.GetSignificantAttributes(patch).ToList();
      return target.ChildNodes.Cast<XmlNode>().FirstOrDefault(
        c => c.NodeType == XmlNodeType.Element
             && c.LocalName == patch.LocalName
             && c.NamespaceURI == patch.NamespaceURI
             && significantAttributes.All(a => c.Attributes[a.LocalName]?.Value == a.Value));
    }

    private void SetAttribute(XmlNode target, string prefix, string localName, string namespaceUri, string value)
    {
      var attribute = GetDocument(target).CreateAttribute(prefix, localName, namespaceUri);
      attribute.Value = value;
      target.Attributes.SetNamedItem(attribute);
    }
  }
}
