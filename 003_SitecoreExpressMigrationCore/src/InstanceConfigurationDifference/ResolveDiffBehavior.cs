/*
 * Builds a commented difference document rather than a patch. The base class decides whether an
 * element is added, deleted or modified and calls the matching handler here. Each handler asks the
 * element's DiffGenerator for a node, and AddDifference injects that node into the result document
 * with a hint comment placed just before it. CreateResultDocument makes an empty copy of the root
 * element that merges the attributes of the source and comparison roots.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
  public class ResolveDiffBehavior : ProcessElementBehaviorBase
  {
    private const string ElementIsAdded = "The node has been added";
    private const string ElementIsDeleted = "The node has been deleted";
    private const string ElementIsModified = "The node has been modified";

    public ResolveDiffBehavior(IElementResolver elementResolver, IElementDifferenceResolver elementDifferenceResolver, IXmlContentInjector xmlContentInjector) : base(elementResolver, elementDifferenceResolver, xmlContentInjector)
    {
    }

    public override XmlDocument CreateResultDocument(XmlElement source, XmlElement comparison)
    {
      Assert.ArgumentNotNull(source, "source");
      Assert.ArgumentNotNull(comparison, "comparison");

      // Both roots must have the same name, compared ordinally, because the result has a single
      // root named after the source root.
      Assert.IsTrue(source.Name.EqualsOrdinal(comparison.Name), "Could not match root elements between source and comparison configurations.");

      Assert.IsNotNull(source.OwnerDocument, "source.OwnerDocument");

      // The element is created in the source document only to assemble the root; its OuterXml is
      // parsed into a fresh XmlDocument below, so the result shares no nodes with the source.
      var configurationElement = source.OwnerDocument.CreateElement(source.LocalName, string.Empty);
      // Source attributes are imported first, and ImportAttributes skips any name already present,
      // so the source value wins on a clash. For example, a source root with a=1 and a comparison
      // root with a=2 and b=3 give a root with a=1 and b=3.
      this.ImportAttributes(configurationElement, source.Attributes);
      this.ImportAttributes(configurationElement, comparison.Attributes);

      var commentedConfigurationDocument = new XmlDocument();
      commentedConfigurationDocument.LoadXml(configurationElement.OuterXml);

      // Prepending puts the XML declaration ahead of the root, as the document's first node.
      var firstChild = commentedConfigurationDocument.CreateXmlDeclaration("1.0", "utf-8", null);
      commentedConfigurationDocument.PrependChild(firstChild);

      return commentedConfigurationDocument;
    }

    protected override void HandleAdded(IElementContainer elementContainer, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      var diff = elementContainer.DiffGenerator.GetAddedElementDiff(elementContainer);

      this.AddDifference(diff, ElementIsAdded, elementContainer, resultDocument);
    }

    protected override void HandleDeleted(IElementContainer elementContainer, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      var diff = elementContainer.DiffGenerator.GetDeletedElementDiff(elementContainer);

      this.AddDifference(diff, ElementIsDeleted, elementContainer, resultDocument);
    }

    protected override void HandleModified(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      var diff = elementContainer.DiffGenerator.GetModifiedElementDiff(elementContainer);

      this.AddDifference(diff, ElementIsModified, elementContainer, resultDocument);
    }

    private void AddDifference(XmlNode diff, string hint, IElementContainer elementContainer, XmlDocument resultDocument)
    {
      var diffNode = this.ContentInjector.AddToResultDocument(diff, elementContainer, resultDocument, true);

      this.ContentInjector.AddCommentBeforeNode(hint, diffNode);
    }

    private void ImportAttributes(XmlElement element, XmlAttributeCollection attributes)
    {
      Assert.IsNotNull(element.OwnerDocument, "element.OwnerDocument");
      foreach (XmlAttribute attribute in attributes)
      {
        var elementAttribute = element.Attributes[attribute.Name];
        if (elementAttribute != null)
        {
          continue;
        }

        var newAttribute = element.OwnerDocument.ImportNode(attribute, false) as XmlAttribute;
        Assert.IsNotNull(newAttribute, "Could not import attribute");
        element.Attributes.Append(newAttribute);
      }
    }
  }
}
