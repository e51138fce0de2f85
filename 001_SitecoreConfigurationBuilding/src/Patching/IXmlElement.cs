/*
 * XML node that also exposes its attributes and child elements.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System.Collections.Generic;

  public interface IXmlElement : IXmlNode
  {
    IEnumerable<IXmlNode> GetAttributes();

    IEnumerable<IXmlElement> GetChildren();
  }
}
