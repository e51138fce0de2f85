namespace Sitecore.Configuration.Building.Patching
{
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Identifies an element by its name and its plain (namespace-less) attributes. Namespaced
  /// attributes are patch instructions, rules or declarations, so they never identify an element.
  /// </summary>
  public class ElementIdentification : IElementIdentification
  {
    public IEnumerable<IXmlNode> GetSignificantAttributes(IXmlElement element)
    {
      return element.GetAttributes().Where(a => string.IsNullOrEmpty(a.NamespaceURI));
    }

    /// <summary>
    /// For example "processor[@type='T'][@method='M']".
    /// </summary>
    public string GetID(IXmlElement element)
    {
      return element.LocalName + string.Concat(this.GetSignificantAttributes(element).Select(a => string.Format("[@{0}='{1}']", a.LocalName, a.Value)));
    }

    public bool HasUniqueIdentificationAttributes(IXmlElement element)
    {
      return this.GetSignificantAttributes(element).Any();
    }
  }
}
