/*
 * Identifies XML elements through significant attributes and a string ID, and reports whether the
 * attributes are unique.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System.Collections.Generic;

  public interface IElementIdentification
  {
    IEnumerable<IXmlNode> GetSignificantAttributes(IXmlElement element);

    string GetID(IXmlElement element);

    bool HasUniqueIdentificationAttributes(IXmlElement element);
  }
}
